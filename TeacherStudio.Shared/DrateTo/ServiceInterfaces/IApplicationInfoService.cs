namespace DrateTo.ServiceInterfaces;

public interface IApplicationInfoService
{
    bool IsBeta { get; set; }

    /// <summary>
    /// The width of the app's window, set by the view that knows it.
    /// </summary>
    Func<double> GetWidth { get; set; }
    string GetApplicationVersion();
    string GetAppName();
    string GetDeviceName();
}
