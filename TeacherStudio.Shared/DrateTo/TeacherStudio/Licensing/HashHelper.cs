namespace DrateTo.TeacherStudio.Licensing;

using System.Security.Cryptography;
using System.Text;

public static class HashHelper
{
    /// <summary>
    /// Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hex characters, two per byte.
    /// </summary>
    public static string GetMD5Hash(string input)
    {
        var md5 = new MD5CryptoServiceProvider();

        var bytes = Encoding.UTF8.GetBytes(input);
        bytes = md5.ComputeHash(bytes);

        // second, convert them to a hex string
        var sb = new StringBuilder();
        foreach (byte e in bytes)
        {
            sb.Append(e.ToString("x2").ToLower());
        }

        return sb.ToString();
    }
}
