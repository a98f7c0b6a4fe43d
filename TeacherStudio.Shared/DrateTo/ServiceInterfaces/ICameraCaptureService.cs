namespace DrateTo.ServiceInterfaces;

public interface ICameraCaptureService
{
    /// <summary>
    /// Takes a photo with the camera.
    /// </summary>
    Task<ImageCapturedEventArgs> CaptureFileAsync(uint scaledHeightOrWidth);
}

public class ImageCapturedEventArgs : EventArgs
{
    /// <summary>
    /// False when no photo was taken.
    /// </summary>
    public bool Success { get; set; }
    public Stream Stream { get; set; }
}
