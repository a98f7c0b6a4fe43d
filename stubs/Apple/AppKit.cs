// Stands in for AppKit (macOS): the application start (which maps the macOS frameworks to
// Native/), NSWorkspace's URL opening (done by xdg-open on Linux; web addresses go to the outside
// host when one is set, see OpenUrlEvents.cs), NSView and the text fields (their text kept in memory).
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using Foundation;

namespace AppKit;

public static class NSApplication
{
    /// <summary>
    /// Avalonia runs the application on Linux. The macOS frameworks code imports functions from
    /// (by their /System/Library/Frameworks path) are mapped to libAppleFrameworks.so beside this library.
    /// The app's activation lifetime is registered, which the addresses it is opened with reach.
    /// </summary>
    public static void Init()
    {
        AssemblyLoadContext.Default.ResolvingUnmanagedDll += (_, name) => name.StartsWith("/System/Library/Frameworks/")
            ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libAppleFrameworks.so"))
            : IntPtr.Zero;
        AppActivation.Register();
    }
}

public class NSWorkspace : NSObject
{
    public static NSWorkspace SharedWorkspace { get; } = new();

    /// <summary>
    /// Opens the URL (web address, mail link, file or folder) in the desktop's default program;
    /// throws when xdg-open is missing. With an outside host set, sign-in pages go there.
    /// </summary>
    public bool OpenUrl(NSUrl url)
    {
        if (BrowserSignIn.TryOpen(url.ToString()))
        {
            return true;
        }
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
