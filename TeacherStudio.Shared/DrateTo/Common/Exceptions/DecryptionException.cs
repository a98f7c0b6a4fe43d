namespace DrateTo.Common.Exceptions
{
    /// <summary>
    /// Data could not be decrypted; the cause is the inner exception.
    /// </summary>
    public class DecryptionException(Exception innerException) : Exception(innerException.Message, innerException)
    {
    }
}
