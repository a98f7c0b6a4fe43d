using Android.Content;
using Android.App;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    /// <summary>
    /// Fixed flags for this platform. IsXF reports true here.
    /// </summary>
    public class DroidPlatformService : IPlatformService
    {
        public bool IsUWP => false;

        public bool IsAndroid => true;

        public bool IsiOs => false;

        public bool IsXF => true;

        public string PlatformName => "Android";

        public bool IsMacOs => false;

        public bool IsApple => false;

        public bool IsDesktop => false;

        public bool IsMobile => true;
    }
}
