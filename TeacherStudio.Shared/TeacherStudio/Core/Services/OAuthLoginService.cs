using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Core.Services;

public class OAuthLoginService(
    ITeacherStudioSettingsService settingsService,
    ILoggingService loggingService,
    ISyncState syncState,
    TokenHelper tokenHelper,
    IMessageBoxService messageBoxService) : IOauthLoginService
{
    readonly ITeacherStudioSettingsService _settingsService = settingsService;
    readonly ILoggingService _loggingService = loggingService;
    readonly ISyncState _syncState = syncState;
    readonly TokenHelper _tokenHelper = tokenHelper;
    readonly IMessageBoxService _messageBoxService = messageBoxService;

    /// <summary>
    /// Persists cause, state and verifier so the login can be finished later, when the redirect
    /// comes back.
    /// </summary>
    public async Task Login(IOAuthService oauthService, OAuthLoginCause cause)
    {
        WebAuthenticationResponse response = null;

        try
        {
            (response, string state, string codeVerifier) = await oauthService.PerformLogin(cause);

            _settingsService.OAuthLoginCause = (int)cause;
            _settingsService.OAuthLoginState = state;
            _settingsService.OAuthLoginCodeVerifier = codeVerifier;
        }
        catch (TaskCanceledException)
        {
            _syncState.SignInFailedSilent();
        }
        catch (Exception exception)
        {
            _loggingService.LogException("Sync - Login", exception);
            await _syncState.SignInFailed(exception.Message);
        }

        // Response is null after a failure, and after a login that returns no response object, as
        // the browser path does.
        if (response != null)
        {
            await ContinueOAuthLogin(oauthService, response, cause);

            // State is cleared only after an in-app login has been continued right away.
            _settingsService.OAuthLoginState = string.Empty;
        }
    }

    /// <summary>
    /// Returns true only when the response is authenticated; it also returns false when the
    /// response is null, which reaches the catch below.
    /// </summary>
    public async Task<bool> ContinueOAuthLogin(IOAuthService oauthService, WebAuthenticationResponse response, OAuthLoginCause cause)
    {
        try
        {
            if (response.IsAuthenticated)
            {
                // A code is exchanged for tokens, while a token response is stored directly; any
                // other response type stores nothing but still counts as success.
                switch (response.ResponseType)
                {
                    case WebAuthenticationResponseType.Code:
                        await AquireAccessToken(oauthService, response.Code, response.CodeVerifier, cause);
                        break;
                    case WebAuthenticationResponseType.Token:
                        oauthService.AccessToken = response.AccessToken;
                        UpdateRefreshToken(cause, response.RefreshToken);
                        break;
                }

                // Only the Microsoft provider has its user name fetched after sign-in.
                if (oauthService is ICloudDriveService cloud && cloud.CloudProvider == CloudProvider.Microsoft)
                {
                    _settingsService.CloudUserName = await cloud.GetUserName();
                }

                _syncState.SignInSuccessful(cause);
                return true;
            }

            await _messageBoxService.ShowAsync(response != null ? response.Error : "WebAuthenticationResponse is null", Resources.SyncLoginFailed);
        }
        catch (Exception exception)
        {
            await _syncState.SignInFailed(exception.Message);
            _loggingService.LogException("Sync - ContinueLogin", exception);
        }
        return false;
    }

    private async Task AquireAccessToken(IOAuthService oauthService, string code, string codeVerifier, OAuthLoginCause cause)
    {
        (bool hasResult, string refreshToken, string accessToken) = await _tokenHelper.AcquireAcessToken(oauthService, cause, code, codeVerifier);

        if (hasResult)
        {
            _syncState.SignInSuccessful(cause);
        }
        else
        {
            throw new InvalidOperationException(Resources.SyncLoginFailed);
        }

        oauthService.AccessToken = accessToken;
        UpdateRefreshToken(cause, refreshToken);
    }

    /// <summary>
    /// Refresh the access token.
    /// </summary>
    /// <returns>true if granted</returns>
    public async Task<bool> RefreshAccessToken(IOAuthService oauthService, OAuthLoginCause cause)
    {
        // Skips the network call while a token exists and the last refresh was under 60 minutes
        // ago, e.g. refreshed at 10:00, so calls until 10:59 reuse it.
        if (!string.IsNullOrEmpty(oauthService.AccessToken) && DateTime.Now - _settingsService.LastTokenRefreshDateTime < TimeSpan.FromMinutes(60))
        {
            _syncState.SignInSuccessful(cause);
            return true;
        }

        if (oauthService is IWebDavService)
        {
            return true; // Webdav doesn't need token refresh.
        }

        // A cause not listed below keeps an empty refresh token and still goes to the helper.
        string refreshToken = string.Empty;

        switch (cause)
        {
            case OAuthLoginCause.CloudStorage:
                refreshToken = _settingsService.RefreshToken;
                break;
            case OAuthLoginCause.OneNote:
                refreshToken = _settingsService.OneNoteRefreshToken;
                break;
            case OAuthLoginCause.Calendar:
                refreshToken = _settingsService.CalendarRefreshToken;
                break;
        }

        (bool hasResult, string refreshTokenUpdated, string accessToken) = await _tokenHelper.RefreshAccessToken(oauthService, cause, refreshToken);

        if (hasResult)
        {
            _syncState.SignInSuccessful(cause);
        }

        oauthService.AccessToken = accessToken;
        // The refresh time is stamped even when the refresh failed; since the token may now be
        // empty, the 60-minute shortcut does not apply then.
        _settingsService.LastTokenRefreshDateTime = DateTime.Now;

        UpdateRefreshToken(cause, refreshTokenUpdated);

        return hasResult;
    }

    /// <summary>
    /// Keeps one refresh token per cause and leaves the old one when the new one is empty, because
    /// a refresh may return none.
    /// </summary>
    private void UpdateRefreshToken(OAuthLoginCause cause, string refreshToken)
    {
        if (!string.IsNullOrEmpty(refreshToken))
        {
            switch (cause)
            {
                case OAuthLoginCause.CloudStorage:
                    _settingsService.RefreshToken = refreshToken;
                    break;
                case OAuthLoginCause.OneNote:
                    _settingsService.OneNoteRefreshToken = refreshToken;
                    break;
                case OAuthLoginCause.Calendar:
                    _settingsService.CalendarRefreshToken = refreshToken;
                    break;
                // An unknown cause throws only when a non-empty token has to be stored.
                default:
                    throw new NotSupportedException("Unsupported OAuthLoginCause");
            }
        }
    }
}
