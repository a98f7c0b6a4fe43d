// Stands in for WebKit (macOS): there is no web engine here, so the view loads nothing; the
// configuration keeps what is set on it.
using CoreGraphics;
using Foundation;

namespace WebKit;

public class WKWebView : AppKit.NSView
{
    public WKWebView(CGRect frame, WKWebViewConfiguration configuration)
    {
    }

    public void LoadHtmlString(string htmlString, NSUrl? baseUrl)
    {
    }

    public void LoadFileUrl(NSUrl url, NSUrl readAccessUrl)
    {
    }
}

public class WKWebViewConfiguration : NSObject
{
    public WKPreferences Preferences { get; } = new();
    public WKWebpagePreferences DefaultWebpagePreferences { get; } = new();
}

public class WKPreferences : NSObject
{
}

public class WKWebpagePreferences : NSObject
{
    public bool AllowsContentJavaScript { get; set; }
}
