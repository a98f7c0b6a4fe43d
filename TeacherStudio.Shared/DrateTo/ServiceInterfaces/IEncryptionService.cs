namespace DrateTo.ServiceInterfaces;

public interface IEncryptionService
{
    byte[] Encrypt(string password, byte[] data);

    /// <summary>
    /// Throws CryptographicException when the password is not the one the data was encrypted with.
    /// </summary>
    byte[] Decrypt(string password, byte[] data);

    /// <summary>
    /// The result is text, safe to keep in settings.
    /// </summary>
    string Encrypt(string password, string text);

    /// <summary>
    /// Empty text gives an empty string.
    /// </summary>
    string Decrypt(string password, string encryptedText);

    /// <summary>
    /// A salted hash of the password, safe to keep in settings.
    /// </summary>
    string GetHash(string password);
    bool VerifyHash(string hash, string password);

    /// <summary>
    /// The hash kept in a stored setting; empty when none is kept.
    /// </summary>
    string ExtractHash(string storedValue);
}
