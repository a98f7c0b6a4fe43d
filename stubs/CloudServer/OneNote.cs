// Stands in for the Microsoft Graph OneNote endpoints (graph.microsoft.com/v1.0) the lesson
// planning calls: the notebooks with their sections of the signed-in user (/me), of the root
// SharePoint site (/sites/root) and of the joined teams (/me/joinedTeams, /groups/{id}), a
// section's pages, a page, its content (HTML) and the resources (images, attached files) it links.
// Everything is read from the folder it is given, as a run puts it there:
//   me/<notebook>/<section>/<page>.html          the user's own notebooks
//   site/<notebook>/<section>/<page>.html        the root site's notebooks
//   teams/<team>/<notebook>/<section>/<page>.html a joined team's notebooks
// A page's title is its file name; images (<img src="photo.png">) and attached files
// (<object data-attachment="plan.pdf" type="application/pdf" data="plan.pdf">) beside it are
// linked by their relative names, which the content turns into resource addresses. Ids are the
// paths in the folder (base64url).
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.StaticFiles;

namespace CloudServer;

public class OneNote(string root, SignIn signIn)
{
    static readonly Regex Reference = new(@"<(img|object)\b[^>]*>", RegexOptions.IgnoreCase);
    static readonly Regex Link = new(@"\b(src|data)=""([^""]*)""", RegexOptions.IgnoreCase);

    public void Map(WebApplication app)
    {
        Directory.CreateDirectory(Path.Combine(root, "me"));
        app.MapGet("/v1.0/me/onenote/{**rest}", (HttpContext context, string rest) => Handle(context, "me", "me", rest));
        app.MapGet("/v1.0/sites/{site}/onenote/{**rest}", (HttpContext context, string site, string rest)
            => Handle(context, site == "root" ? "site" : null, "sites/" + site, rest));
        app.MapGet("/v1.0/groups/{team}/onenote/{**rest}", (HttpContext context, string team, string rest)
            => Handle(context, Server.Decode(team) is { } owner && owner.StartsWith("teams/") ? owner : null, "groups/" + team, rest));
        app.MapGet("/v1.0/sites/root", (HttpContext context) => Authorized(context, () => Results.Json(new { id = "root", displayName = "Root site" })));
        app.MapGet("/v1.0/me/joinedTeams", (HttpContext context) => Authorized(context, () => Results.Json(new
        {
            value = Folders("teams").Select(team => new { id = Server.Encode(team), displayName = Path.GetFileName(team) })
        })));
    }

    IResult Authorized(HttpContext context, Func<IResult> answer)
        => signIn.IsAuthorized(context.Request, SignIn.Microsoft) ? answer() : Error(401, "InvalidAuthenticationToken", "Access token is missing or invalid.");

    static IResult Error(int status, string code, string message) => Results.Json(new { error = new { code, message } }, statusCode: status);

    static IResult NotFound() => Error(404, "20102", "The requested resource does not exist.");

    // The owner is the folder below root (me, site, teams/<team>); the route is its Graph path.
    IResult Handle(HttpContext context, string? owner, string route, string rest) => Authorized(context, () =>
    {
        if (owner == null)
        {
            return NotFound();
        }
        var parts = rest.Split('/');
        switch (parts)
        {
            case ["notebooks"]:
                return Results.Json(new { value = Folders(owner).Select(Notebook) });
            case ["sections", var section, "pages"] when Item(owner, section) is { } folder && Directory.Exists(Full(folder)):
                var pages = Directory.GetFiles(Full(folder), "*.html").Order().Select(file => Page(context, Path.GetRelativePath(root, file)));
                var query = context.Request.Query;
                return Results.Json(new { value = pages.Skip(int.TryParse(query["skip"], out var skip) ? skip : 0).Take(int.TryParse(query["top"], out var top) ? top : 100) });
            case ["pages", var page] when Item(owner, page) is { } file && File.Exists(Full(file)):
                return Results.Json(Page(context, file));
            case ["pages", var page, "content"] when Item(owner, page) is { } file && File.Exists(Full(file)):
                return Results.Content(Content(context, route, file), "text/html");
            case ["resources", var resource, "$value" or "content"] when Item(owner, resource) is { } file && File.Exists(Full(file)):
                new FileExtensionContentTypeProvider().TryGetContentType(file, out var type);
                return Results.File(Full(file), type ?? "application/octet-stream");
        }
        return NotFound();
    });

    string Full(string item) => Path.Combine(root, item);

    // The item an id names, when it lies in the owner's folder.
    string? Item(string owner, string id)
        => Server.Decode(id) is { } item && item.StartsWith(owner + "/") && !item.Split('/').Contains("..") ? item : null;

    IEnumerable<string> Folders(string folder)
        => Directory.Exists(Full(folder)) ? Directory.GetDirectories(Full(folder)).Order().Select(path => Path.GetRelativePath(root, path)) : [];

    JsonObject Notebook(string notebook) => new()
    {
        ["id"] = Server.Encode(notebook),
        ["displayName"] = Path.GetFileName(notebook),
        ["sections"] = new JsonArray(Folders(notebook).Select(section => (JsonNode)new JsonObject
        {
            ["id"] = Server.Encode(section),
            ["displayName"] = Path.GetFileName(section),
        }).ToArray()),
        ["sectionGroups"] = new JsonArray(),
    };

    static JsonObject Page(HttpContext context, string page)
    {
        var web = $"{context.Request.Scheme}://{context.Request.Host}/onenote/{Uri.EscapeDataString(page).Replace("%2F", "/")}";
        return new JsonObject
        {
            ["id"] = Server.Encode(page),
            ["title"] = Path.GetFileNameWithoutExtension(page),
            ["links"] = new JsonObject
            {
                ["oneNoteClientUrl"] = new JsonObject { ["href"] = "onenote:" + web },
                ["oneNoteWebUrl"] = new JsonObject { ["href"] = web },
            },
        };
    }

    // The page's HTML with its relative links turned into resource addresses (images also get
    // their data-src-type, as Graph gives them).
    string Content(HttpContext context, string route, string page)
    {
        var html = File.ReadAllText(Full(page));
        var folder = Path.GetDirectoryName(page)!;
        html = Reference.Replace(html, tag => Link.Replace(tag.Value, link =>
        {
            var name = link.Groups[2].Value;
            if (name.Contains(':') || !File.Exists(Full(Path.Combine(folder, name))))
            {
                return link.Value;
            }
            var address = $"{context.Request.Scheme}://{context.Request.Host}/v1.0/{route}/onenote/resources/{Server.Encode(Path.Combine(folder, name))}/$value";
            new FileExtensionContentTypeProvider().TryGetContentType(name, out var type);
            var sourceType = tag.Groups[1].Value.Equals("img", StringComparison.OrdinalIgnoreCase) && !tag.Value.Contains("data-src-type") ? $" data-src-type=\"{type}\"" : "";
            return $"{link.Groups[1].Value}=\"{address}\"{sourceType}";
        }));
        if (!html.Contains("<html", StringComparison.OrdinalIgnoreCase))
        {
            html = $"<html><head><title>{Path.GetFileNameWithoutExtension(page)}</title></head><body>{html}</body></html>";
        }
        return html;
    }
}
