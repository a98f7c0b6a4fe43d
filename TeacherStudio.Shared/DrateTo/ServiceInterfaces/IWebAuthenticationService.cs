namespace DrateTo.ServiceInterfaces;

public interface IWebAuthenticationService
{
    (string state, string codeVerifier, string codeChallenge, string codeChallengeMethod) CreatePkceVerifiers();

    /// <summary>
    /// Returns the state and code verifier to keep until the redirect comes back; the result is not
    /// known at this point.
    /// </summary>
    Task<(bool, string state, string codeVerifier)> LaunchBrowserLogin(string authorizeUrl, string clientId, string clientSecret,
        string redirectUri, string callbackUri, string accessTokenUrl, string scope);

    Task<WebAuthenticationResponse> AuthenticateAsync(WebAuthenticationOptions webAuthenticationOptions, string authorizeUrl,
        string clientId, string clientSecret, string redirectUri, string callbackUri, string accessTokenUrl, string scope,
        Func<string, string> parseResponse, bool isUsingNativeUI = false);

    /// <summary>
    /// Checks the redirect against the state and verifier from the login step; the response carries
    /// the code to exchange.
    /// </summary>
    WebAuthenticationResponse ParseResponse(Uri uri, string state, string codeVerifier);
}

public enum WebAuthenticationOptions
{
    /// <summary>
    /// PKCE binds the authorization code to a verifier kept by the app, so the code alone cannot be
    /// redeemed.
    /// </summary>
    UsePKCE
}

/// <summary>
/// Code is the default: a parsed redirect carries a code to exchange for tokens.
/// </summary>
public enum WebAuthenticationResponseType
{
    Code,
    Token
}

public class WebAuthenticationResponse
{
    public bool IsAuthenticated { get; set; }
    public WebAuthenticationResponseType ResponseType { get; set; }
    public string Code { get; set; }
    public string CodeVerifier { get; set; }
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public string Error { get; set; }
}
