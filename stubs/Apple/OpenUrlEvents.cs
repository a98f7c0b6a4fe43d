// Stands in for the browser and for macOS handing a sign-in's redirect back to the app. With
// TEACHERSTUDIO_OUTSIDE_HOST set, NSWorkspace.OpenUrl asks that host (the sign-in stand-in) for a
// web address instead of the browser, and the address of the app's own scheme it redirects to
// (e.g. teacherstudio.ggllogin:/oauth2redirect?code=..&state=..) comes back as on macOS: Avalonia's
// native backend raises an OpenUri activation (ProtocolActivatedEventArgs) on the app's
// IActivatableLifetime for each URL the app is opened with; Linux has no such lifetime, so a plain
// one is registered at NSApplication.Init.
using System.Reflection;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace AppKit;

/// <summary>
/// Raises Activated on the UI thread, as Avalonia's macOS lifetime does; nothing deactivates it.
/// Avalonia's reference assemblies keep IActivatableLifetime from being implemented in code, so
/// the lifetime is a proxy of it made at run time.
/// </summary>
public class AppActivation : DispatchProxy
{
    public static IActivatableLifetime Lifetime { get; } = Create<IActivatableLifetime, AppActivation>();

    EventHandler<ActivatedEventArgs>? _activated;

    /// <summary>
    /// Bound in Avalonia's service locator, as the platform backends bind theirs (its reference
    /// assembly hides the locator's binding part, hence reflection).
    /// </summary>
    public static void Register()
    {
        var locator = typeof(AvaloniaLocator).GetProperty("CurrentMutable")!.GetValue(null)!;
        var binding = locator.GetType().GetMethod("Bind")!.MakeGenericMethod(typeof(IActivatableLifetime)).Invoke(locator, null)!;
        binding.GetType().GetMethod("ToConstant")!.MakeGenericMethod(typeof(IActivatableLifetime)).Invoke(binding, [Lifetime]);
    }

    public static void OpenUri(Uri uri)
        => Dispatcher.UIThread.Post(() => ((AppActivation)Lifetime)._activated?.Invoke(Lifetime, new ProtocolActivatedEventArgs(uri)));

    // The events' add and remove, and TryLeaveBackground/TryEnterBackground (false: not supported).
    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        if (method!.Name == "add_Activated")
        {
            _activated += (EventHandler<ActivatedEventArgs>)args![0]!;
        }
        else if (method.Name == "remove_Activated")
        {
            _activated -= (EventHandler<ActivatedEventArgs>)args![0]!;
        }
        return method.ReturnType == typeof(bool) ? false : null;
    }
}

static class BrowserSignIn
{
    static readonly HttpClient Client = new(new HttpClientHandler { AllowAutoRedirect = false });

    /// <summary>
    /// False when the address is not for the outside host (no host set, or not a sign-in page:
    /// a web address whose query carries redirect_uri).
    /// Otherwise a plain GET there, in the background as a browser would; a redirect to an address
    /// of another scheme is handed to the app.
    /// </summary>
    public static bool TryOpen(string url)
    {
        var host = Environment.GetEnvironmentVariable("TEACHERSTUDIO_OUTSIDE_HOST");
        if (string.IsNullOrEmpty(host) || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https") || !uri.Query.Contains("redirect_uri="))
        {
            return false;
        }

        var target = new Uri("http://" + host);
        var request = new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
        _ = Task.Run(async () =>
        {
            using var response = await Client.GetAsync(request);
            var location = response.Headers.Location;
            if (location is { IsAbsoluteUri: true } && location.Scheme != "http" && location.Scheme != "https")
            {
                AppActivation.OpenUri(location);
            }
        });
        return true;
    }
}
