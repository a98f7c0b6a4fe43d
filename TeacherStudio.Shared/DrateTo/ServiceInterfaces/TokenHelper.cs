using DrateTo.CrossPlatform;
using Newtonsoft.Json.Linq;

namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Posts a service's token form to its token address and returns (granted, refresh token, access
/// token); a refresh may come back without a new refresh token, which is then empty.
/// </summary>
public class TokenHelper
{
    static readonly HttpClient _httpClient = new(new HttpLoggingHandler());

    public Task<(bool, string, string)> AcquireAcessToken(IOAuthService oauthService, OAuthLoginCause cause, string code, string codeVerifier)
    {
        var form = oauthService.GetAccessTokenForm(cause, code);
        if (!string.IsNullOrEmpty(codeVerifier))
        {
            form["code_verifier"] = codeVerifier;
        }
        return RequestToken(oauthService.TokenUri, form);
    }

    public Task<(bool, string, string)> RefreshAccessToken(IOAuthService oauthService, OAuthLoginCause cause, string refreshToken)
    {
        return RequestToken(oauthService.TokenUri, oauthService.GetRefreshTokenForm(cause, refreshToken));
    }

    static async Task<(bool, string, string)> RequestToken(string tokenUri, Dictionary<string, string> form)
    {
        var response = await _httpClient.PostAsync(tokenUri, new FormUrlEncodedContent(form));
        if (!response.IsSuccessStatusCode)
        {
            return (false, string.Empty, string.Empty);
        }
        var json = JObject.Parse(await response.Content.ReadAsStringAsync());
        return (true, (string)json["refresh_token"] ?? string.Empty, (string)json["access_token"] ?? string.Empty);
    }
}
