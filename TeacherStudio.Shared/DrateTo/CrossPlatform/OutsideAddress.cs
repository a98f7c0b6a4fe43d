namespace DrateTo.CrossPlatform;

/// <summary>
/// Points the app's requests to outside servers at another host: when the environment variable
/// TEACHERSTUDIO_OUTSIDE_HOST holds a host (with an optional port, e.g. "127.0.0.1:8765"), every
/// outside address is sent there over http instead; without it the code's own addresses stand.
/// </summary>
public static class OutsideAddress
{
    public const string Variable = "TEACHERSTUDIO_OUTSIDE_HOST";

    public static Uri Redirect(Uri uri)
    {
        var host = Environment.GetEnvironmentVariable(Variable);
        if (string.IsNullOrEmpty(host) || !uri.IsAbsoluteUri)
        {
            return uri;
        }

        var target = new Uri("http://" + host);
        return new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
    }
}
