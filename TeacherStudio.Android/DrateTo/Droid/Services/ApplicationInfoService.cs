using System;
using System.Reflection;
using Android.App;
using Android.OS;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    /// <summary>
    /// Reads app and device details from the current Android application context.
    /// </summary>
    public class ApplicationInfoService : IApplicationInfoService
    {
        public bool IsBeta { get; set; }
        Func<double> IApplicationInfoService.GetWidth { get; set; }

        public string GetApplicationVersion()
        {
            // Flag 0 requests no extra package data; only the version name is read.
            return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
        }

        public string GetAppName()
        {
            return Application.Context.ApplicationInfo.LoadLabel(Application.Context.PackageManager);
        }

        /// <summary>
        /// The assembly argument is ignored, so every assembly reports the installed package
        /// version.
        /// </summary>
        public string GetAssemblyVersion(Assembly assembly)
        {
            return GetApplicationVersion();
        }

        public string GetDeviceName()
        {
            // Build.Device is the device code name, not the marketed model name.
            return Build.Device;
        }
    }
}
