using System.Net.Http.Headers;
using DrateTo.ServiceInterfaces;
using Newtonsoft.Json.Linq;

namespace DrateTo.CrossPlatform.Services;

/// <summary>
/// Base of the Microsoft and Google services: sends their requests with the access token as
/// Bearer header, and gives the drives the parts they don't write themselves.
/// </summary>
public class CloudService
{
    static readonly HttpClient _httpClient = new(new HttpLoggingHandler());

    public string AccessToken { get; set; }

    protected Task<HttpResponseMessage> Get(string url) => Send(HttpMethod.Get, url, null, HttpCompletionOption.ResponseContentRead, true);

    protected Task<HttpResponseMessage> Post(string url, HttpContent content) => Send(HttpMethod.Post, url, content, HttpCompletionOption.ResponseContentRead, true);

    protected Task<HttpResponseMessage> Put(string url, HttpContent content, HttpCompletionOption option, bool authorize = true) => Send(HttpMethod.Put, url, content, option, authorize);

    protected Task<HttpResponseMessage> Patch(string url, HttpContent content, HttpCompletionOption option) => Send(HttpMethod.Patch, url, content, option, true);

    protected Task<HttpResponseMessage> Delete(string url) => Send(HttpMethod.Delete, url, null, HttpCompletionOption.ResponseContentRead, true);

    /// <summary>
    /// authorize false sends no token (upload session addresses carry their own authorization).
    /// </summary>
    protected Task<HttpResponseMessage> Send(HttpMethod method, string url, HttpContent content, HttpCompletionOption option, bool authorize)
    {
        var request = new HttpRequestMessage(method, url) { Content = content };
        if (authorize)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
        }
        return _httpClient.SendAsync(request, option);
    }

    /// <summary>
    /// Revokes the token at the service's revoke address.
    /// </summary>
    public async Task<bool> PerformLogout()
    {
        return this is IOAuthService oauthService
            && (await Post(oauthService.RevokeUri + "?token=" + AccessToken, new StringContent(string.Empty))).IsSuccessStatusCode;
    }

    /// <summary>
    /// Only the Microsoft drive names its user (OAuthLoginService asks no other).
    /// </summary>
    public Task<string> GetUserName() => Task.FromResult(string.Empty);

    /// <summary>
    /// The Google drive keeps every file in appDataFolder and creates no folders, so there are no
    /// subfolders to list.
    /// </summary>
    public Task<List<JToken>> GetFolders(string parentFolder) => Task.FromResult(new List<JToken>());
}

/// <summary>
/// Puts the current token into the bare "Authorization: Bearer" header the Refit APIs declare.
/// </summary>
public class AuthenticatedHttpClientHandler(Func<Task<string>> getToken) : DelegatingHandler(new HttpLoggingHandler())
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var authorization = request.Headers.Authorization;
        if (authorization != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue(authorization.Scheme, await getToken());
        }
        return await base.SendAsync(request, cancellationToken);
    }
}
