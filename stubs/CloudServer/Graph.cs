// Stands in for the Microsoft Graph endpoints (graph.microsoft.com/v1.0/me/...) of the OneDrive
// sync: the signed-in user, the drive and its quota, items by path ("root:/a/b", "items/{id}:/a")
// or id, children (paged with an absolute @odata.nextLink), creating folders, uploading a file
// whole or in an upload session (chunks with Content-Range) and downloading it. The drive is the
// folder it is given; an item's id is its path in there (base64url), the root's "root".
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;

namespace CloudServer;

public class Graph(string root, SignIn signIn, int pageSize, long quota)
{
    record Session(string Item, string Part)
    {
        public long Received { get; set; }
    }

    readonly ConcurrentDictionary<string, Session> _sessions = new();

    // Uploads in progress wait beside the drive folder, not in it.
    readonly string _uploads = root + ".uploads";

    public void Map(WebApplication app)
    {
        Directory.CreateDirectory(root);
        Directory.CreateDirectory(_uploads);
        app.Map("/v1.0/me/{**rest}", (Func<HttpContext, Task<IResult>>)Handle);
        app.MapPut("/uploadsession/{id}", UploadChunk);
    }

    static IResult Error(int status, string code, string message) => Results.Json(new { error = new { code, message } }, statusCode: status);

    async Task<IResult> Handle(HttpContext context)
    {
        if (!signIn.IsAuthorized(context.Request, SignIn.Microsoft))
        {
            return Error(401, "InvalidAuthenticationToken", "Access token is missing or invalid.");
        }
        var request = context.Request;
        var rest = request.Path.Value!["/v1.0/me".Length..].TrimEnd('/');
        if (rest == "")
        {
            return Results.Json(new { id = Server.Encode(SignIn.UserPrincipalName), displayName = SignIn.DisplayName, userPrincipalName = SignIn.UserPrincipalName });
        }
        if (rest == "/drive")
        {
            var used = Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).Sum(file => new FileInfo(file).Length);
            // Deleted is always 0 and state always normal here, unlike OneDrive, which reports the
            // drive's actual values.
            return Results.Json(new { id = "drive", driveType = "personal", quota = new { total = quota, used, remaining = Math.Max(0, quota - used), deleted = 0, state = "normal" } });
        }

        // drive/root or drive/items/{id}, then ":/path[:/action]" or "/action".
        string item;
        if (rest.StartsWith("/drive/root"))
        {
            item = "";
            rest = rest["/drive/root".Length..];
        }
        else if (rest.StartsWith("/drive/items/"))
        {
            var id = rest["/drive/items/".Length..].Split(':', '/')[0];
            var decoded = id == "root" ? "" : Server.Decode(id);
            if (decoded == null)
            {
                return NotFound();
            }
            item = decoded;
            rest = rest[("/drive/items/" + id).Length..];
        }
        else
        {
            return Error(400, "invalidRequest", "Not supported here: " + request.Path);
        }
        string action;
        if (rest.StartsWith(":/"))
        {
            var parts = rest[2..].Split(":/");
            item = Combine(item, parts[0].TrimEnd(':'));
            action = parts.Length > 1 ? parts[1] : "";
        }
        else
        {
            action = rest.TrimStart('/');
        }
        var path = Full(item);
        if (path == null)
        {
            return Error(400, "invalidRequest", "Invalid path.");
        }

        switch (request.Method, action)
        {
            case ("GET", ""):
                return Exists(path) ? Results.Json(Select(Item(item), request.Query["select"].ToString() + request.Query["$select"])) : NotFound();
            case ("GET", "children"):
                return Directory.Exists(path) ? Children(request, item) : NotFound();
            case ("POST", "children"):
                return Directory.Exists(path) ? await CreateFolder(request, item) : NotFound();
            case ("GET", "content"):
                return File.Exists(path) ? Results.File(path, "application/octet-stream") : NotFound();
            case ("PUT", "content"):
                var created = !File.Exists(path);
                await Server.Save(request.Body, path, Path.Combine(_uploads, Server.NewToken()));
                return Results.Json(Item(item), statusCode: created ? 201 : 200);
            case ("POST", "createUploadSession"):
                // The session never expires here, though the answer names an expiry a day ahead.
                var session = Server.NewToken();
                _sessions[session] = new Session(item, Path.Combine(_uploads, session));
                File.Create(_sessions[session].Part).Dispose();
                return Results.Json(new { uploadUrl = $"{request.Scheme}://{request.Host}/uploadsession/{session}", expirationDateTime = Server.Time(DateTime.UtcNow.AddDays(1)), nextExpectedRanges = new[] { "0-" } });
        }
        return Error(400, "invalidRequest", $"{request.Method} {action} is not supported here.");
    }

    static IResult NotFound() => Error(404, "itemNotFound", "The resource could not be found.");

    static string Combine(string item, string path) => string.Join('/', new[] { item, path.Trim('/') }.Where(part => part != ""));

    // The item's place in the drive folder; null when the path would leave it.
    string? Full(string item)
    {
        var path = Path.GetFullPath(Path.Combine(root, item));
        return path == root || path.StartsWith(root + Path.DirectorySeparatorChar) ? path : null;
    }

    static bool Exists(string path) => File.Exists(path) || Directory.Exists(path);

    static string Id(string item) => item == "" ? "root" : Server.Encode(item);

    JsonObject Item(string item)
    {
        var path = Full(item)!;
        var parent = item.Contains('/') ? item[..item.LastIndexOf('/')] : "";
        FileSystemInfo info = Directory.Exists(path) ? new DirectoryInfo(path) : new FileInfo(path);
        var json = new JsonObject
        {
            ["id"] = Id(item),
            ["name"] = item == "" ? "root" : info.Name,
            ["createdDateTime"] = Server.Time(info.CreationTimeUtc),
            ["lastModifiedDateTime"] = Server.Time(info.LastWriteTimeUtc),
        };
        if (item != "")
        {
            json["parentReference"] = new JsonObject { ["id"] = Id(parent), ["path"] = "/drive/root:" + (parent == "" ? "" : "/" + parent) };
        }
        if (info is FileInfo file)
        {
            json["size"] = file.Length;
            // Every file reports application/octet-stream; OneDrive reports a type from the file.
            json["file"] = new JsonObject { ["mimeType"] = "application/octet-stream" };
        }
        else
        {
            // Folders report size 0, where OneDrive gives the total of their contents.
            json["size"] = 0;
            json["folder"] = new JsonObject { ["childCount"] = Directory.EnumerateFileSystemEntries(path).Count() };
        }
        return json;
    }

    static JsonObject Select(JsonObject item, string select)
    {
        if (select == "")
        {
            return item;
        }
        var fields = select.Split(',', StringSplitOptions.TrimEntries);
        return new JsonObject(item.Where(field => fields.Contains(field.Key)).Select(field => KeyValuePair.Create(field.Key, field.Value?.DeepClone())));
    }

    IResult Children(HttpRequest request, string item)
    {
        var children = Directory.EnumerateFileSystemEntries(Full(item)!)
            .Select(Path.GetFileName).Order(StringComparer.Ordinal).ToList();
        int.TryParse(request.Query["$skiptoken"], out var skip);
        var top = int.TryParse(request.Query["$top"], out var asked) ? Math.Min(asked, pageSize) : pageSize;
        var page = new JsonObject { ["value"] = new JsonArray(children.Skip(skip).Take(top).Select(name => (JsonNode)Item(Combine(item, name!))).ToArray()) };
        if (skip + top < children.Count)
        {
            page["@odata.nextLink"] = $"{request.Scheme}://{request.Host}/v1.0/me/drive/items/{Id(item)}/children?$skiptoken={skip + top}" + (request.Query.ContainsKey("$top") ? $"&$top={top}" : "");
        }
        return Results.Json(page);
    }

    /// <summary>
    /// An existing folder of the name is answered as it is (the sync creates "TeacherStudio" again
    /// when only another of its subfolders exists); a file of the name is a conflict.
    /// </summary>
    async Task<IResult> CreateFolder(HttpRequest request, string parent)
    {
        var body = await JsonNode.ParseAsync(request.Body);
        var name = body?["name"]?.ToString();
        if (string.IsNullOrEmpty(name) || name.Contains('/') || body!["folder"] == null)
        {
            return Error(400, "invalidRequest", "A folder needs a name and a folder facet.");
        }
        var item = Combine(parent, name);
        var path = Full(item);
        if (path == null || File.Exists(path))
        {
            return Error(409, "nameAlreadyExists", "The specified item name already exists.");
        }
        var created = !Directory.Exists(path);
        Directory.CreateDirectory(path);
        return Results.Json(Item(item), statusCode: created ? 201 : 200);
    }

    /// <summary>
    /// A chunk must start where the previous one ended; the last one moves the file into place and
    /// answers the item. The upload address carries the authorization, so no token is asked.
    /// </summary>
    async Task<IResult> UploadChunk(HttpRequest request, string id)
    {
        if (!_sessions.TryGetValue(id, out var session))
        {
            return Error(404, "itemNotFound", "The upload session was not found.");
        }
        if (!ContentRangeHeaderValue.TryParse(request.Headers.ContentRange, out var range) || range.From == null || range.To == null || range.Length == null)
        {
            return Error(400, "invalidRequest", "Content-Range bytes from-to/length is needed.");
        }
        // Chunk sizes are not checked against the 320 KiB multiple Graph asks for.
        if (range.From != session.Received)
        {
            return Results.Json(new { error = new { code = "invalidRange", message = "Unexpected range." }, nextExpectedRanges = new[] { $"{session.Received}-" } }, statusCode: 416);
        }
        await using (var file = new FileStream(session.Part, FileMode.Append))
        {
            await request.Body.CopyToAsync(file);
            if (file.Length != range.To + 1)
            {
                file.SetLength(session.Received);
                return Error(400, "invalidRequest", "The chunk's length differs from its Content-Range.");
            }
            session.Received = file.Length;
        }
        if (session.Received < range.Length)
        {
            return Results.Json(new { expirationDateTime = Server.Time(DateTime.UtcNow.AddDays(1)), nextExpectedRanges = new[] { $"{session.Received}-" } }, statusCode: 202);
        }
        _sessions.TryRemove(id, out _);
        var path = Full(session.Item)!;
        var created = !File.Exists(path);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.Move(session.Part, path, true);
        return Results.Json(Item(session.Item), statusCode: created ? 201 : 200);
    }
}
