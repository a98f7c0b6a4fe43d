using System.Security.Cryptography;
using System.Text;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// AES-GCM under a key derived from the password with PBKDF2 (SHA-256). Encrypted data is salt,
/// nonce, tag, then the ciphertext; a wrong password fails the tag check. Texts are encrypted as
/// UTF-8 and kept as Base64. A password hash is the Base64 of salt and PBKDF2 hash.
/// </summary>
public class EncryptionService : IEncryptionService
{
    private const int SaltSize = 16;
    private const int NonceSize = 12;
    private const int TagSize = 16;
    private const int KeySize = 32;
    private const int Iterations = 100_000;

    public byte[] Encrypt(string password, byte[] data)
    {
        var result = new byte[SaltSize + NonceSize + TagSize + data.Length];
        var salt = result.AsSpan(0, SaltSize);
        var nonce = result.AsSpan(SaltSize, NonceSize);
        RandomNumberGenerator.Fill(salt);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(DeriveKey(password, salt), TagSize);
        aes.Encrypt(nonce, data, result.AsSpan(SaltSize + NonceSize + TagSize), result.AsSpan(SaltSize + NonceSize, TagSize));
        return result;
    }

    public byte[] Decrypt(string password, byte[] data)
    {
        var plain = new byte[data.Length - SaltSize - NonceSize - TagSize];
        using var aes = new AesGcm(DeriveKey(password, data.AsSpan(0, SaltSize)), TagSize);
        aes.Decrypt(data.AsSpan(SaltSize, NonceSize), data.AsSpan(SaltSize + NonceSize + TagSize), data.AsSpan(SaltSize + NonceSize, TagSize), plain);
        return plain;
    }

    public string Encrypt(string password, string text)
    {
        return Convert.ToBase64String(Encrypt(password, Encoding.UTF8.GetBytes(text)));
    }

    public string Decrypt(string password, string encryptedText)
    {
        if (string.IsNullOrEmpty(encryptedText))
            return string.Empty;
        return Encoding.UTF8.GetString(Decrypt(password, Convert.FromBase64String(encryptedText)));
    }

    public string GetHash(string password)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        return Convert.ToBase64String([.. salt, .. DeriveKey(password, salt)]);
    }

    public bool VerifyHash(string hash, string password)
    {
        if (string.IsNullOrEmpty(hash))
            return false;
        var stored = Convert.FromBase64String(hash);
        return CryptographicOperations.FixedTimeEquals(stored.AsSpan(SaltSize), DeriveKey(password, stored.AsSpan(0, SaltSize)));
    }

    /// <summary>
    /// The setting keeps the hash itself.
    /// </summary>
    public string ExtractHash(string storedValue)
    {
        return storedValue ?? string.Empty;
    }

    private static byte[] DeriveKey(string password, ReadOnlySpan<byte> salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, KeySize);
    }
}
