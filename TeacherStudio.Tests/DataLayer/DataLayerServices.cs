using System.Reflection;
using Core.Services;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.Models.Factories;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.Services;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Core.Services;
using TeacherStudio.Services;

namespace TeacherStudio.Tests;

/// <summary>
/// The services as IoC.cs registers them, plus the platform part MacOsIoC adds on the desktop, over
/// a fresh HOME and local folder; Start opens the database as the app does.
/// </summary>
class DataLayerServices : IDisposable
{
    static readonly FieldInfo ServiceProviderField = typeof(IoC).GetField("_serviceProvider", BindingFlags.NonPublic | BindingFlags.Static);

    static DataLayerServices()
    {
        IoC.Init();
    }

    readonly string _home = Environment.GetEnvironmentVariable("HOME");
    public TempFolderStorage Storage { get; } = new();
    public ServiceProvider Provider { get; private set; }

    public DataLayerServices()
    {
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("ts-home").FullName);
    }

    public IDataService Data => Provider.GetRequiredService<IDataService>();
    public ICommandService Commands => Provider.GetRequiredService<ICommandService>();
    public T Get<T>() => Provider.GetRequiredService<T>();

    /// <summary>
    /// A new container over the same folders, as at the next start of the app. IoC hands it out.
    /// A test may put its own stand-ins in (replace).
    /// </summary>
    public async Task<DataLayerServices> Start(Action<IServiceCollection> replace = null)
    {
        if (Provider != null)
        {
            await Data.CloseConnection();
        }
        IServiceCollection services = new ServiceCollection();
        foreach (var descriptor in IoC.Services)
        {
            services.Add(descriptor);
        }
        services.AddSingleton(provider => (BackupService)provider.GetRequiredService<IBackupService>());
        // XFIoC registers these in the programs; the tests register them here.
        services.AddSingleton<IExcelService, ExcelService>();
        services.AddSingleton<IAssetsService, AssetsService>();
        services.AddSingleton<ICultureService, CultureService>();
        services.AddSingleton<IEncryptionService, EncryptionService>();
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSingleton<ITimerService, DrateTo.TeacherStudio.XamarinForms.Services.TimerService>();
        services.AddSingleton<IStorageService>(Storage);
        var device = new FixedDevice();
        services.AddSingleton<IDeviceService>(device);
        services.AddSingleton<INetworkService>(device);
        var standIns = new MacStandIns();
        services.AddSingleton<IPlatformService>(standIns);
        services.AddSingleton<IApplicationInfoService>(standIns);
        services.AddSingleton<IMessageBoxService>(standIns);
        services.AddSingleton<ILicenseService>(standIns);
        var shell = new ShellStandIns();
        services.AddSingleton<IToastService>(shell);
        services.AddSingleton<IContentDialogService>(shell);
        services.AddSingleton<IFileSavePickerService>(shell);
        services.AddSingleton<IFileOpenPickerService>(shell);
        services.AddSingleton<INavigationService>(shell);
        services.AddSingleton<IApiContractService>(shell);
        services.AddSingleton<IEmailService>(shell);
        services.AddSingleton<IShareFileService>(shell);
        services.AddSingleton<IWebAuthenticationService, NoBrowserSignIn>();
        services.AddSingleton<IDispatcherService, AvaloniaDispatcherService>();
        services.AddSingleton<ILauncherService, NoLauncher>();
        services.AddSingleton<ITileService, NoLauncher>();
        services.AddSingleton<IFlyoutService, AvaloniaFlyoutService>();
        replace?.Invoke(services);
        Provider = services.BuildServiceProvider();
        ServiceProviderField.SetValue(null, Provider);
        await Data.InitConnection(null);
        return this;
    }

    public void Dispose()
    {
        // The connection stays open: a page's loads (the schedule's days) may still be reading it on
        // the thread pool, and SQLite closed under a running read can corrupt the process's memory.
        // The view models listen on the app-wide messenger; later tests would reach them over this database.
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset();
        Environment.SetEnvironmentVariable("HOME", _home);
    }
}

/// <summary>
/// Stands in for the macOS platform and application info, the message box (which shows nothing
/// and keeps what it was asked to show) and the store (nothing bought).
/// </summary>
class MacStandIns : IPlatformService, IApplicationInfoService, IMessageBoxService, ILicenseService
{
    public List<string> Messages { get; } = [];
    public MessagingResult Reply { get; set; } = MessagingResult.OK;

    public bool IsUWP => false;
    public bool IsAndroid => false;
    public bool IsiOs => false;
    public bool IsMacOs => true;
    public bool IsApple => true;
    public bool IsXF => true;
    public bool IsDesktop => true;
    public bool IsMobile => false;
    public string PlatformName => "MacOS";

    public bool IsBeta { get; set; }
    public Func<double> GetWidth { get; set; }
    public string GetApplicationVersion() => "1.0";
    public string GetAppName() => "TeacherStudio";
    public string GetDeviceName() => "test";

    public Task<MessagingResult> ShowAsync(string message, string title) => ShowAsync(message, title, MessagingButtons.OK);
    public Task<MessagingResult> ShowAsync(string message, string title, MessagingButtons buttons)
    {
        Messages.Add(title + ": " + message);
        return Task.FromResult(Reply);
    }

    public Task<bool> HasLicense(string feature) => Task.FromResult(false);
    public Task<DrateTo.TeacherStudio.ServiceInterfaces.LicenseResponse> RequestProductPurchaseAsync(string feature) => Task.FromResult(DrateTo.TeacherStudio.ServiceInterfaces.LicenseResponse.None);
}

/// <summary>
/// Stands in for the shell the backup service talks to: toasts, dialogs, pickers, mail and
/// sharing show nothing (a test may hand in a save picker); text files are read as UTF-8. The pages
/// asked for and the mails to an address are kept.
/// </summary>
class ShellStandIns : IToastService, IContentDialogService, IFileSavePickerService, IFileOpenPickerService, INavigationService, IApiContractService, IEmailService, IShareFileService
{
    public List<string> Pages { get; } = [];
    public List<string> Mails { get; } = [];

    public void Show(string title, string message = "", ToastDuration duration = ToastDuration.Short, Action onClick = null) { }
    /// <summary>
    /// A test may answer dialogs: it is handed the dialog's view model (an input text dialog its text), and true closes the dialog with
    /// its primary button (the result comes back before the button's command runs, as in AvaloniaDialogService).
    /// </summary>
    public Func<object, bool> Answer { get; set; }
    public Task<DialogResult> ShowAsync(object dataContext, string title, string template, string primaryButtonText, System.Windows.Input.ICommand primaryButtonCommand, string secondaryButtonText, System.Windows.Input.ICommand secondaryButtonCommand, object primaryButtonCommandParameter = null, System.Windows.Input.ICommand tertiaryButtonCommand = null, string tertiaryButtonText = "", bool stayOpenOnPrimaryCommand = false, bool preventClosingOnBackPressed = false, double? maxWidth = null)
        => Task.FromResult(Answer?.Invoke(dataContext) == true ? DialogResult.Primary : DialogResult.None);
    public Task<int> ShowSelectionDialog(string title, string submitText, List<string> entries) => Task.FromResult(-1);
    public void Cancel(bool force = false) { }
    public IFileSavePicker SavePicker { get; set; }
    public IFileSavePicker CreateFileSavePicker() => SavePicker ?? throw new NotSupportedException();
    public IFileOpenPicker CreateFileOpenPicker() => throw new NotSupportedException();
    public System.Text.Encoding GetSupportedEncoding() => System.Text.Encoding.UTF8;
    public Task Send(string subject, string content, IStorageFileWrapper[] files) => Task.CompletedTask;
    public Task ShareFile(IStorageFileWrapper storageFile, string title = "", string description = "") => Task.CompletedTask;
    public Task<DialogResult> ShowAsync(object dataContext, string title, string template, string primaryButtonText, System.Windows.Input.ICommand primaryButtonCommand, bool preventClosingOnBackPressed = false) => Task.FromResult(DialogResult.None);
    public Task<DialogResult> ShowAsync(IContentDialogViewModel contentDialogViewModel) => Task.FromResult(DialogResult.None);
    public Task<DialogResult> ShowConfirmationDialog(string title, string text, string submitText, string cancelText) => Task.FromResult(DialogResult.None);
    public Task<(DialogResult, string)> ShowInputTextDialog(string title, string watermark, string submitText, string cancelText, bool multiline, string initialText = "") => Task.FromResult((Answer?.Invoke(initialText) == true ? DialogResult.Primary : DialogResult.None, initialText));
    public Task ShowProgressDialog(string title) => Task.CompletedTask;
    public Task ShowInformationDialog(string title, string text, string submitText) => Task.CompletedTask;
    public bool IsDialogOpen() => false;
    public void Navigate(string sourcePageTypeName, object parameter = null, bool forceDispatch = false) => Pages.Add($"{sourcePageTypeName} {parameter}");
    public void NavigateTo(string sourcePageTypeName, bool forceDispatch = false) { }
    public void NavigateToCourse(DrateTo.TeacherStudio.Models.Course course, string view = null, bool switchTo = false) => Pages.Add($"course {course.id}");
    public void NavigateToStudent(DrateTo.TeacherStudio.Models.Course course, DrateTo.TeacherStudio.Models.Student student, string view = null) => Pages.Add($"student {student.id}");
    public Task GoBack() => Task.CompletedTask;
    public bool IsCurrentPage(string sourcePageTypeName) => false;
    public void RemoveFromBackStack(string sourcePageTypeName) { }
    public Task Send(string[] mailAddresses) => Task.CompletedTask;
    public Task Send(string to, string subject)
    {
        Mails.Add($"{to} {subject}");
        return Task.CompletedTask;
    }
}

/// <summary>
/// Stands in for the browser sign-in: no browser opens, and no response signs in.
/// </summary>
class NoBrowserSignIn : IWebAuthenticationService
{
    public (string state, string codeVerifier, string codeChallenge, string codeChallengeMethod) CreatePkceVerifiers() => (string.Empty, string.Empty, string.Empty, string.Empty);
    public Task<(bool, string state, string codeVerifier)> LaunchBrowserLogin(string authorizeUrl, string clientId, string clientSecret, string redirectUri, string callbackUri, string accessTokenUrl, string scope) => Task.FromResult((false, string.Empty, string.Empty));
    public Task<WebAuthenticationResponse> AuthenticateAsync(WebAuthenticationOptions webAuthenticationOptions, string authorizeUrl, string clientId, string clientSecret, string redirectUri, string callbackUri, string accessTokenUrl, string scope, Func<string, string> parseResponse, bool isUsingNativeUI = false) => Task.FromResult(new WebAuthenticationResponse());
    public WebAuthenticationResponse ParseResponse(Uri uri, string state, string codeVerifier) => new WebAuthenticationResponse();
}

/// <summary>
/// Stands in for the launcher and the start tiles (CourseViewModel takes them): nothing opens (the
/// addresses are kept), nothing is pinned.
/// </summary>
class NoLauncher : ILauncherService, ITileService
{
    public List<Uri> Launched { get; } = [];

    public Task<bool> LaunchUriAsync(Uri uri)
    {
        Launched.Add(uri);
        return Task.FromResult(false);
    }
    public Task<bool> LaunchFileAsync(IStorageFileWrapper file) => Task.FromResult(false);
    public bool IsPinned(string id) => false;
    public Task PinToStart(string id, string text, string arguments, Uri squareLogo150x150Logo, Uri wide310x150Logo, string backgroundColor) => Task.CompletedTask;
    public Task Unpin(string id) => Task.CompletedTask;
}
