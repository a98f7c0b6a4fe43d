// Stands in for WebDav.Client's WebDavClient: PROPFIND (Depth 1), MKCOL, PUT and GET sent with
// the given HttpClient, so its base address, credentials and handler apply.
using System.Net.Http.Headers;
using System.Xml.Linq;

namespace WebDav;

public class WebDavClient(HttpClient httpClient)
{
    static readonly XNamespace Dav = "DAV:";

    /// <summary>
    /// Lists the resource and its direct children (the multistatus answer's href and
    /// getlastmodified).
    /// </summary>
    public async Task<PropfindResponse> Propfind(string requestUri)
    {
        var request = new HttpRequestMessage(new HttpMethod("PROPFIND"), requestUri)
        {
            Content = new StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?><propfind xmlns=\"DAV:\"><allprop/></propfind>")
        };
        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/xml");
        request.Headers.Add("Depth", "1");
        using var response = await httpClient.SendAsync(request);
        var resources = new List<WebDavResource>();
        if (response.IsSuccessStatusCode)
        {
            var multistatus = XDocument.Parse(await response.Content.ReadAsStringAsync());
            foreach (var item in multistatus.Descendants(Dav + "response"))
            {
                var lastModified = item.Descendants(Dav + "getlastmodified").FirstOrDefault();
                resources.Add(new WebDavResource
                {
                    Uri = Uri.UnescapeDataString(item.Element(Dav + "href")!.Value.Trim()),
                    LastModifiedDate = DateTime.TryParse(lastModified?.Value, out var date) ? date : null
                });
            }
        }
        return new PropfindResponse((int)response.StatusCode, response.ReasonPhrase, resources);
    }

    public async Task<WebDavResponse> Mkcol(string requestUri)
    {
        using var response = await httpClient.SendAsync(new HttpRequestMessage(new HttpMethod("MKCOL"), requestUri));
        return new WebDavResponse((int)response.StatusCode, response.ReasonPhrase);
    }

    public async Task<WebDavResponse> PutFile(Uri requestUri, Stream stream)
    {
        using var response = await httpClient.PutAsync(requestUri, new StreamContent(stream));
        return new WebDavResponse((int)response.StatusCode, response.ReasonPhrase);
    }

    /// <summary>
    /// The whole file is read before the stream is handed back.
    /// </summary>
    public async Task<WebDavStreamResponse> GetProcessedFile(string requestUri)
    {
        var response = await httpClient.GetAsync(requestUri);
        return new WebDavStreamResponse((int)response.StatusCode, response.ReasonPhrase, await response.Content.ReadAsStreamAsync());
    }
}
