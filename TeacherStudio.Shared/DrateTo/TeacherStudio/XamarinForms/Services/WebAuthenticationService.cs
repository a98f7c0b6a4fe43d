using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Microsoft.Maui.Authentication;

using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;

namespace DrateTo.TeacherStudio.XamarinForms.Services;

/// <summary>
/// Android implementation of the sign-in service. LaunchBrowserLogin opens the external browser,
/// and ParseResponse later checks the redirect it returns to. AuthenticateAsync instead goes
/// through MAUI WebAuthenticator.
/// </summary>
public class WebAuthenticationService : DrateTo.ServiceInterfaces.IWebAuthenticationService
{
    private INavigationService _navigationService;
    private IPlatformService _platformService;
    private ILauncherService _launcherService;
    public WebAuthenticationService(INavigationService navigationService,
        IPlatformService platformService,
        ILauncherService launcherService)
    {
        _navigationService = navigationService;
        _platformService = platformService;
        _launcherService = launcherService;
    }

    public (string state, string codeVerifier, string codeChallenge, string codeChallengeMethod) CreatePkceVerifiers()
    {
        // PKCE: 32-byte random string, base64-url encoded
        var codeVerifierBase64URL = CreateRandomDataBase64Url(32);

        // Verifier & Challenge should be different
        var stateBase64URL = CreateRandomDataBase64Url(32);

        // PKCE Code Challenge
        var codeChallengeBase64URL = Base64UrlEncodeNoPadding(Sha256(stateBase64URL));

        // PKCE Code Challenger-Method
        var codeChallengeMethod = "S256";

        return (codeVerifierBase64URL, stateBase64URL, codeChallengeBase64URL, codeChallengeMethod);
    }

    /// <summary>
    /// Turns standard base64 into base64url without padding. For example, 32 bytes give 44 base64
    /// characters ending in one '=', which leaves 43 characters here.
    /// </summary>
    public static string Base64UrlEncodeNoPadding(byte[] buffer)
    {
        var base64 = Convert.ToBase64String(buffer);

        // Converts base64 to base64url.
        base64 = base64.Replace("+", "-");
        base64 = base64.Replace("/", "_");
        // Strips padding.
        base64 = base64.Replace("=", "");

        return base64;
    }

    /// <summary>
    /// The length is in random bytes, not output characters, so 32 bytes give a 43-character
    /// string.
    /// </summary>
    public static string CreateRandomDataBase64Url(uint length)
    {
        var bytesBuffer = new byte[length];
        bytesBuffer = RandomNumberGenerator.GetBytes((int)length);
        return Base64UrlEncodeNoPadding(bytesBuffer);
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of the string, and the result is always 32 bytes long.
    /// </summary>
    public static byte[] Sha256(string inputString)
    {
        var bytes = Encoding.UTF8.GetBytes(inputString);
        SHA256 sha256 = SHA256.Create();
        return sha256.ComputeHash(bytes);
    }

    /// <summary>
    /// Returns state and verifier so the caller can keep them until the redirect arrives and pass
    /// them to ParseResponse. Query values are inserted without escaping, so callers must pass
    /// URL-safe values.
    /// </summary>
    public async Task<(bool, string state, string codeVerifier)> LaunchBrowserLogin(string authorizeUrl,
        string clientId,
        string clientSecret,
        string redirectUri,
        string callbackUri,
        string accessTokenUrl,
        string scope)
    {
        var (state, codeVerifier, codeChallenge, codeChallengeMethod) = CreatePkceVerifiers();
        var authorizationUrl = $"{authorizeUrl}?response_type=code&client_id={clientId}&redirect_uri={redirectUri}&scope={scope}&state={state}&code_challenge={codeChallenge}&code_challenge_method={codeChallengeMethod}";

        // The bool only reports whether the browser could be launched, not whether sign-in
        // succeeded.
        var launched = await _launcherService.LaunchUriAsync(new Uri(authorizationUrl));

        return (launched, state, codeVerifier);
    }


    public async Task<WebAuthenticationResponse> AuthenticateAsync(WebAuthenticationOptions webAuthenticationOptions,
        string authorizeUrl,
        string clientId,
        string clientSecret,
        string redirectUri,
        string callbackUri,
        string accessTokenUrl,
        string scope,
        Func<string, string> parseResponse,
        bool isUsingNativeUI = false)
    {
        // Throws on every platform except iOS.
        if(!_platformService.IsiOs)
        {
            throw new NotSupportedException(nameof(AuthenticateAsync));
        }

        var authorizationUrl = $"{authorizeUrl}?client_id={clientId}&scope={scope}&response_type=code&redirect_uri={redirectUri}";
        var callbackUrl = new Uri(redirectUri);

        var authState = await WebAuthenticator.AuthenticateAsync(new WebAuthenticatorOptions()
        {
            Url = new Uri(authorizationUrl),
            CallbackUrl = callbackUrl,
            PrefersEphemeralWebBrowserSession = false
        });

        authState.Properties.TryGetValue("code", out var code);

        return new WebAuthenticationResponse()
        {
            Code = code,
            IsAuthenticated = !string.IsNullOrEmpty(code)
        };
    }

    /// <summary>
    /// The URI must carry a non-empty query starting with '?', where every pair contains '='. A
    /// value is cut at its first '=', and a repeated key makes ToDictionary throw.
    /// </summary>
    public WebAuthenticationResponse ParseResponse(Uri uri, string state, string codeVerifier)
    {
        var query = uri.Query;
        var keypairs = query[1..].Split('&').ToDictionary(q => q.Split('=')[0],
            q => Uri.UnescapeDataString(q.Split('=')[1]));

        // Errors are checked first, so a provider error is reported even when a code is also
        // present.
        if (keypairs.ContainsKey("error"))
        {
            var response = new WebAuthenticationResponse
            {
                IsAuthenticated = false,
                Error = "OAuth Authorization Error: " + keypairs["error"]
            };

            if (keypairs.ContainsKey("error_description"))
            {
                response.Error = response.Error + "\n" + keypairs["error_description"];
            }

            return response;
        }
        else if (!keypairs.ContainsKey("code") || !keypairs.ContainsKey("state"))
        {
            return new WebAuthenticationResponse
            {
                IsAuthenticated = false,
                Error = "Malformed authorization response: " + query
            };
        }

        var code = keypairs["code"];
        var receivedState = keypairs["state"];

        // Compares the received state to the expected value, to ensure that
        // this app made the request which resulted in authorization.
        if (receivedState != state)
        {
            return new WebAuthenticationResponse
            {
                IsAuthenticated = false,
                Error = "Received request with invalid state: " + receivedState
            };
        }

        return new WebAuthenticationResponse
        {
            IsAuthenticated = true,
            Code = code,
            CodeVerifier = codeVerifier
        };
    }
}
