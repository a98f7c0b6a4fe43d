using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The WebDAV sign-in dialog; confirming tries the login, and the sync service reads LoginResult
/// after the dialog closes.
/// </summary>
public partial class WebDavLoginViewModel : ObservableObject
{
    private readonly IWebDavService _webDavService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private RelayCommand? _confirmWebDavLoginCommand;

    [ObservableProperty] private string _serverUrl = string.Empty;
    [ObservableProperty] private string _username = string.Empty;
    [ObservableProperty] private string _password = string.Empty;

    public WebDavLoginViewModel(IWebDavService webDavService, ITeacherStudioSettingsService settingsService)
    {
        _webDavService = webDavService;
        _settingsService = settingsService;
    }

    private WebDavLoginResult? _loginResult;

    // The dialog service hands back the primary button's result before the button runs its
    // command, so whichever comes first, reading LoginResult or the command, tries the login once
    // (off the UI thread, which it waits for).
    public WebDavLoginResult? LoginResult
        => _loginResult ??= Task.Run(() => _webDavService.PerformWebDavLogin(ServerUrl, Username, Password, _settingsService.IgnoreWebDavCertificateErrors)).GetAwaiter().GetResult();

    public RelayCommand ConfirmWebDavLoginCommand
        => _confirmWebDavLoginCommand ??= new RelayCommand(ConfirmWebDavLoginCommandExecute);

    private void ConfirmWebDavLoginCommandExecute()
    {
        _ = LoginResult;
    }
}
