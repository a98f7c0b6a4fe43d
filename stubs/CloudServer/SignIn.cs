// Stands in for the Microsoft identity platform (login.microsoftonline.com/common/oauth2/v2.0)
// and Google's OAuth 2.0 server (accounts.google.com/o/oauth2, www.googleapis.com/oauth2/v4) for
// one local account: authorize signs it in at once and redirects back with a fresh code and the
// given state; token trades a code or refresh token it issued for tokens (checking the PKCE
// verifier against the challenge given at authorize) and refuses others; revoke ends a sign-in.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace CloudServer;

public class SignIn
{
    public const string Microsoft = "microsoft";
    public const string Google = "google";
    public const string DisplayName = "Test Teacher";
    public const string UserPrincipalName = "teacher@example.org";

    record Code(string Issuer, string ClientId, string RedirectUri, string? Challenge, string? Method);

    // One sign-in: the tokens issued for a code and its refreshes (a class: each is its own).
    class Grant(string issuer)
    {
        public string Issuer { get; } = issuer;
    }

    record Token(Grant Grant, bool IsRefresh);

    readonly ConcurrentDictionary<string, Code> _codes = new();
    readonly ConcurrentDictionary<string, Token> _tokens = new();

    public void Map(WebApplication app)
    {
        app.MapGet("/common/oauth2/v2.0/authorize", context => Authorize(context, Microsoft));
        app.MapPost("/common/oauth2/v2.0/token", context => IssueToken(context, Microsoft));
        app.MapMethods("/common/oauth2/v2.0/logout", ["GET", "POST"], () => Results.Ok());
        app.MapGet("/o/oauth2/v2/auth", context => Authorize(context, Google));
        app.MapPost("/oauth2/v4/token", context => IssueToken(context, Google));
        app.MapPost("/o/oauth2/revoke", Revoke);
    }

    /// <summary>
    /// True when the request carries "Authorization: Bearer" with an access token of this issuer.
    /// </summary>
    public bool IsAuthorized(HttpRequest request, string issuer)
    {
        var authorization = request.Headers.Authorization.ToString();
        return authorization.StartsWith("Bearer ")
            && _tokens.TryGetValue(authorization["Bearer ".Length..], out var token)
            && !token.IsRefresh && token.Grant.Issuer == issuer;
    }

    Task Authorize(HttpContext context, string issuer)
    {
        var query = context.Request.Query;
        string? clientId = query["client_id"], redirectUri = query["redirect_uri"], state = query["state"];
        if (query["response_type"] != "code" || string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(redirectUri))
        {
            return Results.BadRequest("response_type=code, client_id and redirect_uri are needed").ExecuteAsync(context);
        }
        var code = Server.NewToken();
        _codes[code] = new Code(issuer, clientId, redirectUri, query["code_challenge"], query["code_challenge_method"]);
        var location = redirectUri + (redirectUri.Contains('?') ? "&" : "?") + "code=" + code
            + (string.IsNullOrEmpty(state) ? "" : "&state=" + Uri.EscapeDataString(state));
        context.Response.Redirect(location);
        return Task.CompletedTask;
    }

    async Task IssueToken(HttpContext context, string issuer)
    {
        var form = await context.Request.ReadFormAsync();
        Grant? grant = null;
        if (form["grant_type"] == "authorization_code"
            && _codes.TryRemove(form["code"].ToString(), out var code)
            && code.Issuer == issuer && code.ClientId == form["client_id"] && code.RedirectUri == form["redirect_uri"]
            && Verifies(code, form["code_verifier"]))
        {
            grant = new Grant(issuer);
        }
        else if (form["grant_type"] == "refresh_token"
            && _tokens.TryGetValue(form["refresh_token"].ToString(), out var refresh)
            && refresh.IsRefresh && refresh.Grant.Issuer == issuer)
        {
            grant = refresh.Grant;
        }
        if (grant == null)
        {
            await Results.Json(new { error = "invalid_grant" }, statusCode: 400).ExecuteAsync(context);
            return;
        }

        var answer = new Dictionary<string, object> { ["token_type"] = "Bearer", ["expires_in"] = 3600, ["access_token"] = Server.NewToken() };
        _tokens[(string)answer["access_token"]] = new Token(grant, false);
        // Google hands out a refresh token only for a code; Microsoft with every answer.
        if (issuer == Microsoft || form["grant_type"] == "authorization_code")
        {
            answer["refresh_token"] = Server.NewToken();
            _tokens[(string)answer["refresh_token"]] = new Token(grant, true);
        }
        await Results.Json(answer).ExecuteAsync(context);
    }

    static bool Verifies(Code code, string? verifier)
    {
        if (string.IsNullOrEmpty(code.Challenge))
        {
            return true;
        }
        if (string.IsNullOrEmpty(verifier))
        {
            return false;
        }
        return code.Challenge == (code.Method == "S256" ? Server.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) : verifier);
    }

    /// <summary>
    /// Revoking an access or refresh token ends its whole sign-in, as at Google.
    /// </summary>
    async Task Revoke(HttpContext context)
    {
        string? value = context.Request.Query["token"];
        if (string.IsNullOrEmpty(value) && context.Request.HasFormContentType)
        {
            value = (await context.Request.ReadFormAsync())["token"];
        }
        if (value == null || !_tokens.TryGetValue(value, out var token))
        {
            await Results.Json(new { error = "invalid_token" }, statusCode: 400).ExecuteAsync(context);
            return;
        }
        foreach (var issued in _tokens.Where(issued => issued.Value.Grant == token.Grant).ToList())
        {
            _tokens.TryRemove(issued.Key, out _);
        }
    }
}
