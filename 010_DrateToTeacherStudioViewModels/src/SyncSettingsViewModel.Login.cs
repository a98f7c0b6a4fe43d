using DrateTo.ServiceInterfaces;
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

    public SyncSettingsViewModel(ITeacherStudioSettingsService settingsService, IWebAuthenticationService webAuthenticationService,
        IOauthLoginService oauthLoginService, ISyncService syncService, IBackupService backupService, IEncryptionService encryptionService)
    {
        _settingsService = settingsService;
        _webAuthenticationService = webAuthenticationService;
        _oauthLoginService = oauthLoginService;
        _syncService = syncService;
        _backupService = backupService;
        _encryptionService = encryptionService;
    }

    /// <summary>
    /// Finishes the backup sign-in the browser returns from, for the selected cloud drive, with the
    /// state and code verifier stored when it began.
    /// </summary>
    public async Task ContinueBrowserLogin(Uri uri)
    {
        var response = _webAuthenticationService.ParseResponse(uri, _settingsService.OAuthLoginState, _settingsService.OAuthLoginCodeVerifier);
        await _oauthLoginService.ContinueOAuthLogin(_syncService.GetSelectedCloudProvider() as IOAuthService, response, OAuthLoginCause.Backup);
    }
}
