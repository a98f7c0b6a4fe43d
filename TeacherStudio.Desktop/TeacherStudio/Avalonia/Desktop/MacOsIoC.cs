/*
 * Builds the macOS dependency container. Init returns at once if IoC reports it is already
 * initialized. Otherwise XFIoC.Init runs first, the macOS-specific services are added as
 * singletons to the shared ServiceCollection that IoC exposes, and IoC.Init is called last.
 * Program.BuildAvaloniaApp calls Init before it configures the Avalonia app, so the services are
 * registered before any window is created.
 */
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.XamarinForms;
using Microsoft.Extensions.DependencyInjection;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.iOS.Services;
using DrateTo.TeacherStudio.Services;
using TeacherStudio.Services;
using DrateTo.TeacherStudio.XamarinForms.Services;
using DrateTo.iOS.Services;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.CrossPlatform.Services;

namespace TeacherStudio.Avalonia.Desktop
{
    public static class MacOsIoC
    {
        public static void Init()
        {
            // Once IoC reports that it is initialized, later calls register nothing.
            if (IoC.IsInitialized)
            {
                return;
            }
            XFIoC.Init();

            // Every registration below goes into IoC's own collection before IoC.Init is called.
            ServiceCollection services = IoC.Services;

            services.AddSingleton<ISettingsService, SettingsService>();
            services.AddSingleton<IStorageService, AppleStorageService>();
            services.AddSingleton<IApplicationInfoService, MacOsApplicationInfoService>();
            services.AddSingleton<IMapService, MapService>();
            services.AddSingleton<IPlatformService, MacOsPlatformService>();
            services.AddSingleton<IFileSavePickerService, DrateTo.TeacherStudio.Services.AvaloniaFileSavePickerService>();
            services.AddSingleton<IFileOpenPickerService, DrateTo.TeacherStudio.Services.AvaloniaFileOpenPickerService>();
            services.AddSingleton<ILauncherService, MacOsLauncherService>();
            services.AddSingleton<IPackageService, MacOsPackageService>();
            services.AddSingleton<ITileService, TileService>();
            services.AddSingleton<ILocalizationService, LocalizationService>();
            services.AddSingleton<IStoreAppService, DrateTo.TeacherStudio.iOS.Services.iOsStoreAppService>();
            services.AddSingleton<IWebAuthenticationService, WebAuthenticationService>();
            services.AddSingleton<INetworkService, iOSNetworkService>();
            services.AddSingleton<IPlatformSpecificService, DrateTo.TeacherStudio.iOS.Services.iOsPlatformSpecificService>();
            services.AddSingleton<IShareFileService, MacOsShareFileService>();
            services.AddSingleton<ICalendarService, CalendarService>();
            services.AddSingleton<IDeviceService, MacOsDeviceService>();
            // IFileOpenPickerService is registered a second time here; with the standard
            // Microsoft.Extensions.DependencyInjection provider, resolving a single instance
            // returns this later registration.
            services.AddSingleton<IFileOpenPickerService, AvaloniaFileOpenPickerService>();
            services.AddSingleton<IDispatcherService, AvaloniaDispatcherService>();
            services.AddSingleton<IPicturePickerService, AvaloniaPicturePickerService>();
            services.AddSingleton<INavigationService, AvaloniaNavigationService>();
            services.AddSingleton<IAutoUpdater, MacOsSparkleAutoUpdater>();
            services.AddSingleton<IEmailService, LauncherEmailService>();
            // Kept last so that it sees every registration made above.
            IoC.Init();
        }
    }
}
