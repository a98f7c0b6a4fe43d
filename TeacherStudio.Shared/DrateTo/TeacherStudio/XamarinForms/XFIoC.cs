using Core.Services;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.XamarinForms.Services;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Avalonia.Services;
using TeacherStudio.Services;

namespace DrateTo.TeacherStudio.XamarinForms
{
    /// <summary>
    /// The registrations the Avalonia programs share: the shell's services (dialogs, flyouts,
    /// message boxes, navigation, pickers, dispatcher) and the services IoC leaves out. The
    /// platform IoCs call this first and may register a type again; the last one wins.
    /// </summary>
    public static class XFIoC
    {
        /// <summary>
        /// These registrations take effect only if they are made before the service provider is
        /// built from IoC.Services.
        /// </summary>
        public static void Init()
        {
            var services = IoC.Services;

            // Fully qualified, so the DrateTo.TeacherStudio.Services type is registered whatever
            // the usings bring into scope.
            services.AddSingleton<IEncryptionService, DrateTo.TeacherStudio.Services.EncryptionService>();
            services.AddSingleton<IAssetsService, DrateTo.TeacherStudio.Services.AssetsService>();
            services.AddSingleton<IExcelService, DrateTo.TeacherStudio.Services.ExcelService>();
            services.AddSingleton<ILicenseService, LicenseService>();
            services.AddSingleton<ITeacherAppLicenseService, TeacherAppLicenseService>();
            services.AddSingleton<IShellService, ShellService>();
            services.AddSingleton<ITimerService, TimerService>();
            // Auto-updating is off here unless a platform IoC registers another IAutoUpdater after
            // this call.
            services.AddSingleton<IAutoUpdater, NoAutoUpdater>();

            services.AddSingleton<IAvaloniaTopLevelService, AvaloniaTopLevelService>();
            services.AddSingleton<IDispatcherService, AvaloniaDispatcherService>();
            services.AddSingleton<IContentDialogService, AvaloniaDialogService>();
            services.AddSingleton<IFlyoutService, AvaloniaFlyoutService>();
            services.AddSingleton<IMessageBoxService, AvaloniaMessageBoxService>();
            services.AddSingleton<INavigationService, AvaloniaNavigationService>();
            // Registered as its concrete class only, so consumers must resolve
            // AvaloniaMediaFileConverter itself, not an interface.
            services.AddSingleton<AvaloniaMediaFileConverter>();
            services.AddSingleton<IPicturePickerService, AvaloniaPicturePickerService>();
            services.AddSingleton<IFolderPickerService, AvaloniaFolderPickerService>();
            services.AddSingleton<IFileSavePickerService, DrateTo.TeacherStudio.Services.AvaloniaFileSavePickerService>();
            services.AddSingleton<IFileOpenPickerService, DrateTo.TeacherStudio.Services.AvaloniaFileOpenPickerService>();
            services.AddSingleton<IToastService, ToastService>();
            services.AddSingleton<IApiContractService, ApiContractService>();
            services.AddSingleton<ICultureService, CultureService>();
            services.AddSingleton<ICameraCaptureService, CameraCaptureService>();
            services.AddSingleton<IBase64ByteToImageSourceService, Base64ByteToImageSourceService>();
        }
    }
}
