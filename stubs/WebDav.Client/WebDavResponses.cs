// Stands in for WebDav.Client's response types: the status code and reason of the answer, plus
// the listed resources (PROPFIND) or the file's content (GET).
namespace WebDav;

public class WebDavResponse(int statusCode, string? description)
{
    public int StatusCode { get; } = statusCode;
    public string? Description { get; } = description;
    public bool IsSuccessful => StatusCode >= 200 && StatusCode <= 299;
}

public class PropfindResponse(int statusCode, string? description, IReadOnlyCollection<WebDavResource> resources)
    : WebDavResponse(statusCode, description)
{
    public IReadOnlyCollection<WebDavResource> Resources { get; } = resources;
}

public class WebDavStreamResponse(int statusCode, string? description, Stream stream)
    : WebDavResponse(statusCode, description)
{
    public Stream Stream { get; } = stream;
}

/// <summary>
/// Uri is the href as the server sent it, unescaped (a path or an absolute address).
/// </summary>
public class WebDavResource
{
    public string Uri { get; init; } = "";
    public DateTime? LastModifiedDate { get; init; }
}
