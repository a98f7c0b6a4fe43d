using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services;

/// <summary>
/// Both conversions throw, so callers on Android must not rely on this service.
/// </summary>
public class Base64ByteToImageSourceService : IBase64ByteToImageSourceService
{
    public Task<object> Convert(string base64)
    {
        throw new System.NotImplementedException();
    }

    public Task<object> ConvertAsync(string base64, int? decodePixelWidth, int? decodePixelHeight)
    {
        throw new System.NotImplementedException();
    }
}
