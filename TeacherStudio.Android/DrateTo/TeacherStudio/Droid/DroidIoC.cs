using DrateTo.Droid.Services;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Droid.Services;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.XamarinForms;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Avalonia.Android.Services;

namespace DrateTo.TeacherStudio.Droid
{
	public static class DroidIoC
	{
		/// <summary>
		/// Calling this again after IoC is initialized does nothing, so registrations are made only
		/// once.
		/// </summary>
		public static void Init()
		{
			if (IoC.IsInitialized)
				return;

			// The shared registrations run first, and the Android entries added below come later
			// in the same collection.
			XFIoC.Init();

			var services = IoC.Services;
					
			services.AddSingleton<ISettingsService, SettingsService>();
			services.AddSingleton<IStorageService, DroidStorageService>();
            services.AddSingleton<IApplicationInfoService, ApplicationInfoService>();
			services.AddSingleton<ILicenseService, DroidLicenseService>();
			services.AddSingleton<IMapService, DrateTo.Droid.Services.MapService>();
			services.AddSingleton<IPlatformService, DroidPlatformService>();
			services.AddSingleton<ILauncherService, LauncherService>();
			services.AddSingleton<IPackageService, PackageService>();
			services.AddSingleton<ITileService, TileService>();
			services.AddSingleton<ILocalizationService, LocalizationService>();
			services.AddSingleton<IStoreAppService, AndroidStoreAppService>();
			services.AddSingleton<IWebAuthenticationService, AndroidWebAuthenticationService>();
			services.AddSingleton<INetworkService, DroidNetworkService>();
			services.AddSingleton<IPlatformSpecificService, DroidPlatformSpecificService>();
			services.AddSingleton<ICalendarService, CalendarService>();
			services.AddSingleton<IShareFileService, DroidShareFileService>();
			services.AddSingleton<IDeviceService, DroidDeviceService>();

			services.AddSingleton<IEmailService, DrateTo.CrossPlatform.Services.LauncherEmailService>();

			 // IoC.Init runs after all registrations have been added to IoC.Services.
			 IoC.Init();
		}
	}
}
