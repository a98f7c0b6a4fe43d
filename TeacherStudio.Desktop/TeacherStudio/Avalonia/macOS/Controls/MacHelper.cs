/*
 * Calls NSApplication.Init at most once; the static flag is set before the call, so a failing Init
 * is not retried.
 */
using AppKit;

namespace TeacherStudio.Avalonia.macOS.Controls
{
    class MacHelper
    {
        private static bool _isInitialized;

        public static void EnsureInitialized()
        {
            if (_isInitialized)
                return;

            _isInitialized = true;
            
            NSApplication.Init();
        }
    }
}
