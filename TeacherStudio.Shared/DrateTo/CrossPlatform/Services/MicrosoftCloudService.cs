using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.CrossPlatform.Services;

/// <summary>
/// Microsoft identity platform sign-in for OneDrive, OneNote and Outlook; each cause asks for the
/// Graph permissions its service uses. The browser redirect comes back to ContinueLogin.
/// </summary>
public class MicrosoftCloudService(IWebAuthenticationService webAuthenticationService, IPlatformService platformService) : CloudService, IOAuthService
{
    readonly IWebAuthenticationService _webAuthenticationService = webAuthenticationService;

    protected IPlatformService PlatformService { get; } = platformService;

    public CloudProvider CloudProvider => CloudProvider.Microsoft;
    public bool IsOAuth => true;
    public string DisplayName => Resources.MicrosoftAccount;
    public string AccountDisplayName => Resources.MicrosoftAccountShortDisplayName;

    public string ClientId => "YOUR_MICROSOFT_CLIENT_ID";
    public string AuthorizeUri => "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";
    public string TokenUri => "https://login.microsoftonline.com/common/oauth2/v2.0/token";
    public string RevokeUri => "https://login.microsoftonline.com/common/oauth2/v2.0/logout";
    /// <summary>
    /// The same value goes to the browser sign-in and to the token form; OAuth requires the two to
    /// match exactly.
    /// </summary>
    public string RedirectUri => "teacherstudio.mslogin:/oauth2redirect";

    /// <summary>
    /// offline_access is in every set so the token response carries a refresh token. The same cause
    /// must be used at sign-in, code exchange and refresh.
    /// </summary>
    public string GetScopes(OAuthLoginCause cause)
    {
        switch (cause)
        {
            case OAuthLoginCause.OneNote:
                // Site and team read access is needed because OneNote pages are also read from
                // SharePoint sites and Teams.
                return "offline_access User.Read Notes.Read.All Sites.Read.All Team.ReadBasic.All";
            case OAuthLoginCause.Calendar:
                return "offline_access User.Read Calendars.Read";
            // Every cause other than OneNote and Calendar gets file read/write access.
            default:
                return "offline_access User.Read Files.ReadWrite";
        }
    }

    public Dictionary<string, string> GetAccessTokenForm(OAuthLoginCause cause, string code)
    {
        // Sends no client secret, so the code is redeemed as a public client.
        return new Dictionary<string, string>
        {
            ["code"] = code,
            ["client_id"] = ClientId,
            ["redirect_uri"] = RedirectUri,
            ["scope"] = GetScopes(cause),
            ["grant_type"] = "authorization_code"
        };
    }

    public Dictionary<string, string> GetRefreshTokenForm(OAuthLoginCause cause, string refreshToken)
    {
        // Refresh asks again for the cause's scopes; a different cause here would request a
        // different permission set.
        return new Dictionary<string, string>
        {
            ["client_id"] = ClientId,
            ["refresh_token"] = refreshToken,
            ["scope"] = GetScopes(cause),
            ["grant_type"] = "refresh_token"
        };
    }

    /// <summary>
    /// Opens the sign-in page in the browser (which takes the scopes escaped); returns no
    /// response, and the state and verifier to keep for ContinueLogin.
    /// </summary>
    public async Task<(WebAuthenticationResponse, string, string)> PerformLogin(OAuthLoginCause cause)
    {
        (_, string state, string codeVerifier) = await _webAuthenticationService.LaunchBrowserLogin(AuthorizeUri, ClientId, string.Empty,
            RedirectUri, RedirectUri, TokenUri, Uri.EscapeDataString(GetScopes(cause)));
        // Tokens arrive only after the redirect, so the first item is always null. Callers keep
        // the state and verifier for ContinueLogin.
        return (null, state, codeVerifier);
    }
}
