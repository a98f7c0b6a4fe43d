using System;
using System.Threading.Tasks;
using Avalonia.Platform;
using Foundation;
using TeacherStudio.Controls;
using WebKit;

namespace TeacherStudio.Avalonia.macOS.Controls;

public class MacOsWebView : INativeWebView
{
    private WKWebView? _webView;
    private bool _stopUpdates = false;
    
    

    public IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault)
    {
        var configuration = new WKWebViewConfiguration();
        // Lets pages opened from file URLs read other local files; set before the view is created,
        // since WebKit copies the configuration.
        configuration.Preferences.SetValueForKey(NSObject.FromObject(true), new NSString("allowFileAccessFromFileURLs"));
        configuration.DefaultWebpagePreferences.AllowsContentJavaScript = true;
        // Initial size only; the host layout resizes the view.
        var rect = new CoreGraphics.CGRect()
        {
            X = 0,
            Y = 0,
            Width = 300,
            Height = 500
        };
        _webView = new WKWebView(rect, configuration);
        
        return new MacOSViewHandle(_webView);
    }

    public async Task LoadHtmlString(string html)
    {
        _webView.LoadHtmlString(html,
            (NSUrl?)null);
    }

    public async Task Navigate(string url)
    {
        // loading file from local
        var nsUrl = new NSUrl(url);
        // LoadFileUrl's second argument is the folder WebKit may read from; using the file's own
        // folder lets pages load sibling images and scripts.
        var baseUrl = nsUrl.RemoveLastPathComponent();
        _webView.LoadFileUrl(nsUrl, baseUrl);
    }

    public async Task Deinit()
    {
    }
}
