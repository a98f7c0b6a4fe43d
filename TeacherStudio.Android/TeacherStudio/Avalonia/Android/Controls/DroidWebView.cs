using TeacherStudio.Controls;
using Avalonia.Android;
using Avalonia.Platform;
using Android.Webkit;
using Android.App;
using Android.Content;

namespace TeacherStudio.Avalonia.Android.Controls;

public class DroidWebView : INativeWebView
{
    private WebView _webView;

    /// <summary>
    /// Falls back to the application context when the parent is not an Android view handle.
    /// </summary>
    public IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault)
    {
        var context = (parent as AndroidViewControlHandle)?.View.Context ?? Application.Context;

        _webView = new WebView(context);
        _webView.Settings.AllowFileAccess = true;
        _webView.Settings.AllowContentAccess = true;
        // File and content access stay on for local content, while scripts in file URLs may not
        // read other files or cross origins.
        _webView.Settings.AllowFileAccessFromFileURLs = false;
        _webView.Settings.AllowUniversalAccessFromFileURLs = false;
        _webView.Settings.JavaScriptEnabled = true;

        return new AndroidViewControlHandle(_webView);

    }


    public async Task Deinit()
    {
    }

    public async Task LoadHtmlString(string html)
    {
        // A null base URL loads the HTML without an origin of its own.
        _webView.LoadDataWithBaseURL(null, html, "text/html", "UTF-8", null);
    }

    public async Task Navigate(string url)
    {
        _webView.LoadUrl(url);

    }
}
