using Avalonia;
using Avalonia.Logging;
using System;
using TeacherStudio.Controls;
using TeacherStudio.iOS.Controls;
using NativeMacOsTextBox = TeacherStudio.iOS.Controls.MacOsTextField;
using NativeMacOsWebview = TeacherStudio.Avalonia.macOS.Controls.MacOsWebView;

namespace TeacherStudio.Avalonia.Desktop
{
    class Program
    {
        // Initialization code. Don't use any Avalonia, third-party APIs or any
        // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
        // yet and stuff might break.
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                TeacherStudio.Services.SentryInitializer.Init("https://YOUR_SENTRY_KEY@o0.ingest.de.sentry.io/0", options =>
                {
                    options.Release = Foundation.NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleVersion").ToString();
                });
                AppKit.NSApplication.Init();
                BuildAvaloniaApp()
                    .StartWithClassicDesktopLifetime(args);
            }
            catch (System.Exception ex)
            {
#if !DEBUG
                new DrateTo.TeacherStudio.Services.LoggingService().LogException("Main", ex);
#endif
                throw;
            }
        }

        // Avalonia configuration, don't remove; also used by visual designer.
        public static AppBuilder BuildAvaloniaApp()
        {
            MacOsIoC.Init();
            return AppBuilder.Configure<App>()
                .UsePlatformDetect()
                .WithInterFont()
                .AfterSetup(_ =>
                {
                    NativeTextBox.GetImplementation = () => new NativeMacOsTextBox();
                    NativeWebView.GetImplementation = () => new NativeMacOsWebview();
                })
                .LogToTrace(LogEventLevel.Warning);
        }
    }
}
