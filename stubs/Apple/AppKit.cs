// Stands in for AppKit (macOS): the application start, NSWorkspace's URL opening (done by
// xdg-open on Linux), NSView and the text fields (their text kept in memory).
using System.Diagnostics;
using Foundation;

namespace AppKit;

public static class NSApplication
{
    /// <summary>
    /// Avalonia runs the application on Linux; AppKit has nothing to set up here.
    /// </summary>
    public static void Init()
    {
    }
}

public class NSWorkspace : NSObject
{
    public static NSWorkspace SharedWorkspace { get; } = new();

    /// <summary>
    /// Opens the URL (web address, mail link, file or folder) in the desktop's default program;
    /// throws when xdg-open is missing.
    /// </summary>
    public bool OpenUrl(NSUrl url)
    {
        using var process = Process.Start(new ProcessStartInfo("xdg-open") { ArgumentList = { url.ToString() }, UseShellExecute = false });
        return true;
    }
}

public class NSView : NSObject
{
}

/// <summary>
/// No one types into a native field here, so the editing events never fire.
/// </summary>
public class NSTextField : NSView
{
#pragma warning disable CS0067
    public event EventHandler? Changed;
    public event EventHandler? EditingBegan;
    public event EventHandler? EditingEnded;
#pragma warning restore CS0067

    public string StringValue { get; set; } = "";
    public string PlaceholderString { get; set; } = "";

    /// <summary>
    /// False: there is no editing to abort.
    /// </summary>
    public bool AbortEditing() => false;
}

public class NSSecureTextField : NSTextField
{
}
