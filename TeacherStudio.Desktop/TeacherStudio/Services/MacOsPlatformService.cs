/*
 * Gives fixed answers for a macOS desktop host: Apple, macOS, desktop and XF are true, UWP,
 * Android, iOS and mobile are false, and PlatformName is "MacOS".
 */
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    public class MacOsPlatformService : IPlatformService
    {
        public bool IsUWP { get => false; }
        public bool IsAndroid { get => false; }
        public bool IsXF { get => true; }
        public bool IsiOs { get => false; }
        public bool IsApple { get => true; }
        public string PlatformName { get => "MacOS"; }
        public bool IsMacOs { get => true; }
        public bool IsDesktop => true;
        public bool IsMobile => false;
    }
}
