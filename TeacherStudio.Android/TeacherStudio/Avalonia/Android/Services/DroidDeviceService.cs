using DrateTo.ServiceInterfaces;

using Android.App;
using Android.Provider;

namespace TeacherStudio.Avalonia.Android.Services;

public class DroidDeviceService: IDeviceService
{
    /// <summary>
    /// Returns Android's Settings.Secure ANDROID_ID, which the platform scopes to the app signing
    /// key and device user.
    /// </summary>
    public string GetMachineId()
    {
        return Settings.Secure.GetString(Application.Context.ContentResolver,  Settings.Secure.AndroidId);
    }
}
