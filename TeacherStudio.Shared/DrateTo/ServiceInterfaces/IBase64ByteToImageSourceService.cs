namespace DrateTo.ServiceInterfaces;

public interface IBase64ByteToImageSourceService
{
    /// <summary>
    /// The platform's image for the base64 encoded picture, decoded at the given size.
    /// </summary>
    Task<object> ConvertAsync(string base64, int? decodePixelWidth, int? decodePixelHeight);
}
