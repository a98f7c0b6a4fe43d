/*
 * Answers application-info queries on macOS from the main bundle's Info.plist and from the system
 * computer name. The version comes from CFBundleShortVersionString, the version shown to users,
 * not the CFBundleVersion build number that Program sends to Sentry. The app name comes from
 * CFBundleDisplayName. GetAssemblyVersion throws NotSupportedException, and callers set IsBeta and
 * GetWidth as plain properties.
 */
using System;
using System.Reflection;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    public class MacOsApplicationInfoService : IApplicationInfoService
    {
        private IDispatcherService _dispatcherService;

        public MacOsApplicationInfoService(IDispatcherService dispatcherService)
        {
            _dispatcherService = dispatcherService;
        }

        public string GetApplicationVersion()
        {
            return Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();
        }

        public string GetAssemblyVersion(Assembly assembly)
        {
            throw new NotSupportedException();
        }

        public string GetDeviceName()
        {
            return MacOsDeviceNameRetriever.Name;
        }

        public string GetAppName()
        {
            return Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleDisplayName"].ToString();
        }

        public bool IsBeta { get; set; }
        public Func<double> GetWidth { get; set; }
    }
}
