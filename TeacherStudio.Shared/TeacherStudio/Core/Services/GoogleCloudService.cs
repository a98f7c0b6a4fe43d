using DrateTo.CrossPlatform.Services;
using DrateTo.TeacherStudio.Localization;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Core.Services;

/// <summary>
/// Google OAuth endpoints, client id and per-purpose scopes; the access token itself lives on the
/// CloudService base.
/// </summary>
public class GoogleCloudService(IWebAuthenticationService webAuthenticationService, IPlatformService platformService) : CloudService, IOAuthService
{
    readonly IWebAuthenticationService _webAuthenticationService = webAuthenticationService;
    readonly IPlatformService _platformService = platformService;

    #region IOAuthService implementation

    public virtual CloudProvider CloudProvider => CloudProvider.Google;
    public virtual string ClientId => "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";

    public string AuthorizeUri => "https://accounts.google.com/o/oauth2/v2/auth";
    public string TokenUri => "https://www.googleapis.com/oauth2/v4/token";

    public string RedirectUri => "teacherstudio.ggllogin:/oauth2redirect";
    public string RevokeUri => "https://accounts.google.com/o/oauth2/revoke";

    public bool IsOAuth => true;

    public virtual string DisplayName => Resources.GoogleAccount;

    public string AccountDisplayName => Resources.GoogleAccountShortDisplayName;
    public Dictionary<string, string> GetAccessTokenForm(OAuthLoginCause cause, string code)
    {
        return new Dictionary<string, string>
        {
            ["code"] = code,
            ["client_id"] = ClientId,
            ["redirect_uri"] = RedirectUri,
            ["grant_type"] = "authorization_code"
        };
    }

    /// <summary>
    /// A fresh PKCE set is created on each refresh and its state, challenge and method go into the
    /// form; the verifier from the same set is discarded.
    /// </summary>
    public Dictionary<string, string> GetRefreshTokenForm(OAuthLoginCause cause, string refreshToken)
    {
        (string state, _, string challenge, string challengeMethod) = _webAuthenticationService.CreatePkceVerifiers();
        return new Dictionary<string, string>
        {
            ["client_id"] = ClientId,
            ["grant_type"] = "refresh_token",
            ["refresh_token"] = refreshToken,
            ["state"] = state,
            ["code_challenge"] = challenge,
            ["code_challenge_method"] = challengeMethod
        };
    }

    /// <summary>
    /// CloudStorage and Calendar get fixed scopes, OneNote throws, and any other cause yields an
    /// empty scope string.
    /// </summary>
    public virtual string GetScopes(OAuthLoginCause cause)
    {
        switch (cause)
        {
            case OAuthLoginCause.CloudStorage:
                return "https://www.googleapis.com/auth/drive";
            case OAuthLoginCause.OneNote:
                throw new NotSupportedException("Google Notes");
            case OAuthLoginCause.Calendar:
                return "https://www.googleapis.com/auth/calendar.readonly";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns (response, access token, code verifier); the response is non-null only on iOS, so
    /// only that path lets Login continue the token exchange itself.
    /// </summary>
    public virtual async Task<(WebAuthenticationResponse, string, string)> PerformLogin(OAuthLoginCause cause)
    {
        string scopes = GetScopes(cause);
        // NOTE: For iOS, use IWebAuthenticationService rather than launching browser.
        if (_platformService.IsiOs)
        {
            WebAuthenticationResponse response = await _webAuthenticationService.AuthenticateAsync(WebAuthenticationOptions.UsePKCE,
                AuthorizeUri, ClientId, string.Empty, RedirectUri, "https://accounts.google.com/o/oauth2/approval", TokenUri, scopes, _ => string.Empty);
            return (response, response.AccessToken, response.CodeVerifier);
        }
        (_, string accessToken, string codeVerifier) = (await _webAuthenticationService.LaunchBrowserLogin(AuthorizeUri, ClientId, string.Empty,
            RedirectUri, "https://accounts.google.com/o/oauth2/approval", TokenUri, scopes));
        return (null, accessToken, codeVerifier);
    }

    /// <summary>
    /// Explicit implementation so IOAuthService reads and writes the same token as the CloudService
    /// base.
    /// </summary>
    string IOAuthService.AccessToken { get => base.AccessToken; set => base.AccessToken = value; }
    #endregion IOAuthService implementation
}

/// <summary>
/// Same flow under a different client id; cloud storage is narrowed to the app-data folder scope.
/// </summary>
public class NewGoogleCloudService : GoogleCloudService
{
    public NewGoogleCloudService(IWebAuthenticationService webAuthenticationService, IPlatformService platformService)
      : base(webAuthenticationService, platformService)
    { }

    public override string ClientId => "YOUR_NEW_GOOGLE_CLIENT_ID.apps.googleusercontent.com";

    public override string GetScopes(OAuthLoginCause cause)
    {
        switch (cause)
        {
            case OAuthLoginCause.CloudStorage:
                return "https://www.googleapis.com/auth/drive.appdata"; 
            case OAuthLoginCause.OneNote:
                throw new NotSupportedException("Google Notes");
            case OAuthLoginCause.Calendar:
                return "https://www.googleapis.com/auth/calendar.readonly";
            default:
                return string.Empty;
        }
    }
}
