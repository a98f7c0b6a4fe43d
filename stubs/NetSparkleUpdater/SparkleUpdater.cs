// Stands in for NetSparkleUpdater's SparkleUpdater: reads the appcast (update feed) and compares its
// newest version with the running program's. Without TEACHERSTUDIO_OUTSIDE_HOST nothing is checked
// online; with it, the feed is read from that host over http.
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater;

public class SparkleUpdater(string appcastUrl, ISignatureVerifier signatureVerifier)
{
    static readonly XNamespace Sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";

    public IUIFactory? UIFactory { get; set; }
    public bool ShowsUIOnMainThread { get; set; }
    public SecurityProtocolType SecurityProtocolType { get; set; }

    /// <summary>
    /// Runs the first check in the background when asked to; the later daily checks of the real
    /// loop are left out.
    /// </summary>
    public void StartLoop(bool doInitialCheck, bool forceInitialCheck)
    {
        if (doInitialCheck)
            _ = CheckForUpdatesQuietly();
    }

    /// <summary>
    /// UpdateAvailable when an enclosure's sparkle:version is above the entry assembly's version;
    /// CouldNotDetermine when no host is named or the feed can't be read.
    /// </summary>
    public async Task<UpdateInfo> CheckForUpdatesQuietly()
    {
        var host = Environment.GetEnvironmentVariable("TEACHERSTUDIO_OUTSIDE_HOST");
        if (string.IsNullOrEmpty(host))
            return new UpdateInfo(UpdateStatus.CouldNotDetermine);
        try
        {
            var target = new Uri("http://" + host);
            var url = new UriBuilder(appcastUrl) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
            using var client = new HttpClient();
            var appcast = XDocument.Parse(await client.GetStringAsync(url));
            var current = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(0, 0);
            var newer = appcast.Descendants("enclosure")
                .Select(e => Version.TryParse((string?)e.Attribute(Sparkle + "version"), out var v) ? v : null)
                .Any(v => v > current);
            return new UpdateInfo(newer ? UpdateStatus.UpdateAvailable : UpdateStatus.UpdateNotAvailable);
        }
        catch (Exception)
        {
            // As in NetSparkle, a failed check (no server, bad feed) only yields this status.
            return new UpdateInfo(UpdateStatus.CouldNotDetermine);
        }
    }
}

public record UpdateInfo(UpdateStatus Status);
