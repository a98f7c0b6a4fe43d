using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

public partial class SyncSettingsViewModel
{
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IWebAuthenticationService _webAuthenticationService;
    private readonly IOauthLoginService _oauthLoginService;
    private readonly ISyncService _syncService;
    private readonly IBackupService _backupService;
    private readonly IEncryptionService _encryptionService;
    private readonly ISyncState _syncState;
    private readonly IAutoSyncService _autoSyncService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly IDispatcherService _dispatcherService;
    /// <summary>
    /// Created once and kept, so the NotifyCanExecuteChanged calls in UpdateSignInState reach the
    /// same instance the view is bound to.
    /// </summary>
    private AsyncRelayCommand? _loginCommand;
    private AsyncRelayCommand? _logoutCommand;

    public SyncSettingsViewModel(ITeacherStudioSettingsService settingsService, IWebAuthenticationService webAuthenticationService,
        IOauthLoginService oauthLoginService, ISyncService syncService, IBackupService backupService, IEncryptionService encryptionService,
        ISyncState syncState, IAutoSyncService autoSyncService, IContentDialogService contentDialogService, IRequestScopeFactory requestScopeFactory,
        IDispatcherService dispatcherService)
    {
        _settingsService = settingsService;
        _webAuthenticationService = webAuthenticationService;
        _oauthLoginService = oauthLoginService;
        _syncService = syncService;
        _backupService = backupService;
        _encryptionService = encryptionService;
        _syncState = syncState;
        _autoSyncService = autoSyncService;
        _contentDialogService = contentDialogService;
        _requestScopeFactory = requestScopeFactory;
        _dispatcherService = dispatcherService;

        // Sign-ins and sign-outs (also the one the browser returns from), and auto sync turned on or
        // off; the latter after the check box's own change, which it may undo.
        WeakReferenceMessenger.Default.Register<SyncSettingsViewModel, UpdateSignInStatusMessage>(this, (r, m) => r.UpdateSignInState());
        WeakReferenceMessenger.Default.Register<SyncSettingsViewModel, UpdateAutoSyncMessage>(this, (r, m) => r._dispatcherService.BeginInvoke(() => r.OnPropertyChanged(nameof(IsAutoSyncActive)), true));
    }

    /// <summary>
    /// A cloud drive counts as signed in while its refresh token is stored; WebDAV while its last
    /// sign-in went through.
    /// </summary>
    public bool IsSignedIn => SelectedCloudProvider is IWebDavService ? _syncState.IsSignedIn : !string.IsNullOrEmpty(_settingsService.RefreshToken);

    /// <summary>
    /// Computed on each read and raised together with IsSignedIn, so the two never disagree in the
    /// view.
    /// </summary>
    public string SignInStatus => IsSignedIn
        ? string.Format(Resources.IsSignedIn, SelectedCloudProvider.AccountDisplayName, _settingsService.CloudUserName)
        : Resources.IsSignedOut;

    /// <summary>
    /// Enabled only while signed out. The command does not track IsSignedIn on its own;
    /// UpdateSignInState re-queries it.
    /// </summary>
    public AsyncRelayCommand LoginCommand
        => _loginCommand ??= new AsyncRelayCommand(() => _syncService.Login(SelectedCloudProvider as ICloudDriveService, OAuthLoginCause.Backup), () => !IsSignedIn);

    public AsyncRelayCommand LogoutCommand
        => _logoutCommand ??= new AsyncRelayCommand(() => _syncService.SignOut(SelectedCloudProvider as ICloudDriveService), () => IsSignedIn);

    /// <summary>
    /// Raises every member that depends on the sign-in state. The two commands' CanExecute read
    /// IsSignedIn, so without the last two calls their buttons would keep their old enabled state.
    /// </summary>
    private void UpdateSignInState()
    {
        OnPropertyChanged(nameof(SelectedCloudProvider));
        OnPropertyChanged(nameof(IsSignedIn));
        OnPropertyChanged(nameof(SignInStatus));
        OnPropertyChanged(nameof(LastSyncDate));
        OnPropertyChanged(nameof(CanActivateAutoSync));
        LoginCommand.NotifyCanExecuteChanged();
        LogoutCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Finishes the backup sign-in the browser returns from, for the selected cloud drive, with the
    /// state and code verifier stored when it began.
    /// </summary>
    public async Task ContinueBrowserLogin(Uri uri)
    {
        // The state and verifier must be the ones stored when this same sign-in began. A sign-in
        // started later overwrites them, and this response then no longer matches.
        var response = _webAuthenticationService.ParseResponse(uri, _settingsService.OAuthLoginState, _settingsService.OAuthLoginCodeVerifier);
        // The provider comes from the sync service here, not from SelectedCloudProvider.
        await _oauthLoginService.ContinueOAuthLogin(_syncService.GetSelectedCloudProvider() as IOAuthService, response, OAuthLoginCause.Backup);
    }
}
