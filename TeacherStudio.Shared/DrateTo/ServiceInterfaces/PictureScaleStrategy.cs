namespace DrateTo.ServiceInterfaces;

/// <summary>
/// How a picture is scaled when resized.
/// </summary>
public enum PictureScaleStrategy
{
}
