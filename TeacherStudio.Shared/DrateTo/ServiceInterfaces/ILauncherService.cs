namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Opens URIs and files in the apps the platform has for them.
/// </summary>
public interface ILauncherService
{
    Task<bool> LaunchUriAsync(Uri uri);
    Task<bool> LaunchFileAsync(IStorageFileWrapper file);
}

/// <summary>
/// No installed app handles the URI.
/// </summary>
public class LauncherServiceNotInstalledException : Exception
{
    public LauncherServiceNotInstalledException(string uri) : base(uri)
    {
    }
}
