// Stands in for the Google Drive v3 file endpoints (www.googleapis.com/drive/v3/files and
// /upload/drive/v3/files) of the Google sync: listing in a space (appDataFolder or drive) with a
// q of trashed, name, mimeType and fullText terms, a file's metadata fields, its content
// (alt=media), creating a file by a multipart upload (metadata, then content) or a media upload,
// and replacing its content (PATCH). Each space is a folder in the one it is given; a file's id is
// its space and name (base64url). Folders and the trash are not kept.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace CloudServer;

public class GoogleDrive(string root, SignIn signIn)
{
    const string MimeType = "application/octet-stream";

    // A q term: field, operator and a quoted text (with \' and \\) or a word such as false.
    static readonly Regex Term = new(@"^\s*(\w+)\s*(=|!=|\scontains\s)\s*(?:'((?:[^'\\]|\\.)*)'|(\w+))\s*$");

    readonly string _uploads = root + ".uploads";

    public void Map(WebApplication app)
    {
        Directory.CreateDirectory(Path.Combine(root, "appDataFolder"));
        Directory.CreateDirectory(Path.Combine(root, "drive"));
        Directory.CreateDirectory(_uploads);
        app.MapGet("/drive/v3/files", (Func<HttpRequest, IResult>)List);
        app.MapGet("/drive/v3/files/{id}", (Func<HttpRequest, string, IResult>)Get);
        app.MapPost("/upload/drive/v3/files", (Func<HttpRequest, Task<IResult>>)Create);
        app.MapPatch("/upload/drive/v3/files/{id}", (Func<HttpRequest, string, Task<IResult>>)Update);
    }

    static IResult Error(int code, string message) => Results.Json(new { error = new { code, message } }, statusCode: code);

    static IResult Unauthorized() => Error(401, "Request had invalid authentication credentials.");

    // The file's place: its space's folder and its name; null for an id of no file.
    string? Full(string id)
    {
        var file = Server.Decode(id)?.Split('/');
        return file is [("appDataFolder" or "drive") and var space, var name] && name != "" && name != "." && name != ".." && File.Exists(Path.Combine(root, space, name))
            ? Path.Combine(root, space, name) : null;
    }

    static JsonObject Resource(string path)
    {
        var info = new FileInfo(path);
        return new JsonObject
        {
            ["kind"] = "drive#file",
            ["id"] = Server.Encode(Path.GetFileName(info.DirectoryName) + "/" + info.Name),
            ["name"] = info.Name,
            ["mimeType"] = MimeType,
            ["parents"] = new JsonArray(Path.GetFileName(info.DirectoryName)),
            ["size"] = info.Length.ToString(),
            ["modifiedTime"] = Server.Time(info.LastWriteTimeUtc),
            ["createdTime"] = Server.Time(info.CreationTimeUtc),
            ["trashed"] = false,
        };
    }

    // Without fields the answer has kind, id, name and mimeType, as at Google.
    static JsonObject Fields(JsonObject file, string? fields)
    {
        var names = string.IsNullOrEmpty(fields) ? ["kind", "id", "name", "mimeType"] : fields.Split(',', StringSplitOptions.TrimEntries);
        return new JsonObject(file.Where(field => names.Contains(field.Key)).Select(field => KeyValuePair.Create(field.Key, field.Value?.DeepClone())));
    }

    IResult List(HttpRequest request)
    {
        if (!signIn.IsAuthorized(request, SignIn.Google))
        {
            return Unauthorized();
        }
        var terms = new List<Func<JsonObject, bool>>();
        var q = request.Query["q"].ToString();
        foreach (var part in q == "" ? [] : Regex.Split(q, @"\s+and\s+(?=(?:[^']*'[^']*')*[^']*$)"))
        {
            var match = Term.Match(part);
            if (!match.Success)
            {
                return Error(400, "Invalid Value: " + part);
            }
            var (field, op) = (match.Groups[1].Value, match.Groups[2].Value.Trim());
            var value = match.Groups[3].Success ? Regex.Replace(match.Groups[3].Value, @"\\(.)", "$1") : match.Groups[4].Value;
            Func<JsonObject, bool>? term = (field, op) switch
            {
                ("trashed", "=") => file => value == "false",
                ("trashed", "!=") => file => value != "false",
                ("name" or "mimeType", "=") => file => file[field]!.ToString() == value,
                ("name" or "mimeType", "!=") => file => file[field]!.ToString() != value,
                // Google matches a name's start, and fullText a file's words; the content is not
                // read here, so fullText looks in the name.
                ("name", "contains") => file => file["name"]!.ToString().StartsWith(value, StringComparison.OrdinalIgnoreCase),
                ("fullText", "contains") => file => file["name"]!.ToString().Contains(value, StringComparison.OrdinalIgnoreCase),
                _ => null,
            };
            if (term == null)
            {
                return Error(400, "Invalid Value: " + part);
            }
            terms.Add(term);
        }
        var spaces = (request.Query["spaces"].ToString() is var given && given != "" ? given : "drive").Split(',');
        if (spaces.Any(space => space is not ("drive" or "appDataFolder")))
        {
            return Error(400, "Invalid Value: spaces");
        }
        var files = spaces.SelectMany(space => Directory.EnumerateFiles(Path.Combine(root, space)))
            .Order(StringComparer.Ordinal).Select(Resource).Where(file => terms.All(term => term(file)));
        return Results.Json(new JsonObject
        {
            ["kind"] = "drive#fileList",
            ["incompleteSearch"] = false,
            ["files"] = new JsonArray(files.Select(file => (JsonNode)Fields(file, null)).ToArray()),
        });
    }

    IResult Get(HttpRequest request, string id)
    {
        if (!signIn.IsAuthorized(request, SignIn.Google))
        {
            return Unauthorized();
        }
        var path = Full(id);
        if (path == null)
        {
            return Error(404, "File not found: " + id + ".");
        }
        return request.Query["alt"] == "media" ? Results.File(path, MimeType) : Results.Json(Fields(Resource(path), request.Query["fields"]));
    }

    /// <summary>
    /// uploadType multipart: the first part is the metadata (JSON: name, parents), the second the
    /// content (multipart/related as at Google, or multipart/form-data as the app sends it);
    /// uploadType media: the body is the content of a file without a name.
    /// </summary>
    async Task<IResult> Create(HttpRequest request)
    {
        if (!signIn.IsAuthorized(request, SignIn.Google))
        {
            return Unauthorized();
        }
        JsonNode? metadata = null;
        var part = Path.Combine(_uploads, Server.NewToken());
        switch (request.Query["uploadType"].ToString())
        {
            case "media":
                await Receive(request.Body, part);
                break;
            case "multipart":
                var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value;
                var reader = new MultipartReader(boundary!, request.Body);
                metadata = await JsonNode.ParseAsync((await reader.ReadNextSectionAsync())!.Body);
                var content = await reader.ReadNextSectionAsync();
                if (content == null)
                {
                    return Error(400, "Multipart upload needs metadata and content.");
                }
                await Receive(content.Body, part);
                break;
            default:
                return Error(400, "Invalid uploadType.");
        }
        var name = metadata?["name"]?.ToString() ?? "Untitled";
        var space = metadata?["parents"]?[0]?.ToString() == "appDataFolder" ? "appDataFolder" : "drive";
        if (name.Contains('/') || name is "." or "..")
        {
            File.Delete(part);
            return Error(400, "Invalid name.");
        }
        var path = Path.Combine(root, space, name);
        File.Move(part, path, true);
        return Results.Json(Fields(Resource(path), request.Query["fields"]));
    }

    static async Task Receive(Stream body, string part)
    {
        await using var file = File.Create(part);
        await body.CopyToAsync(file);
    }

    async Task<IResult> Update(HttpRequest request, string id)
    {
        if (!signIn.IsAuthorized(request, SignIn.Google))
        {
            return Unauthorized();
        }
        var path = Full(id);
        if (path == null)
        {
            return Error(404, "File not found: " + id + ".");
        }
        await Server.Save(request.Body, path, Path.Combine(_uploads, Server.NewToken()));
        return Results.Json(Fields(Resource(path), request.Query["fields"]));
    }
}
