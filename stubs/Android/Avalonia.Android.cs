// Stands in for Avalonia.Android: the main activity starts the Avalonia app with a single-view
// lifetime, as on a phone, and shows its view in a window of the desktop platform (X11 under Xvfb
// here); AndroidViewControlHandle hands an Android view to a NativeControlHost.
using Avalonia.Controls;
using System.Reflection;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Platform;

namespace Avalonia.Android;

public class AvaloniaMainActivity<TApp> : AndroidX.AppCompat.App.AppCompatActivity where TApp : Application, new()
{
    protected virtual AppBuilder CustomizeAppBuilder(AppBuilder builder) => builder;

    protected override void OnCreate(global::Android.OS.Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        var label = GetType().GetCustomAttributes(typeof(global::Android.App.ActivityAttribute), true)
            .OfType<global::Android.App.ActivityAttribute>().FirstOrDefault()?.Label;
        var lifetime = DispatchProxy.Create<ISingleViewApplicationLifetime, SingleViewLifetime>();
        ((SingleViewLifetime)(object)lifetime).Title = label ?? "";
        CustomizeAppBuilder(AppBuilder.Configure<TApp>().UsePlatformDetect()).SetupWithLifetime(lifetime);
    }
}

/// <summary>
/// The activity's content: a window the size of a tablet's screen that holds the main view.
/// Avalonia lets only its own code implement ISingleViewApplicationLifetime, so this is a proxy of
/// it (its MainView).
/// </summary>
public class SingleViewLifetime : DispatchProxy
{
    Window? _window;

    internal string Title { get; set; } = "";

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        if (targetMethod?.Name == "set_MainView")
        {
            _window ??= new Window { Title = Title, Width = 1280, Height = 860 };
            _window.Content = args![0];
            _window.Show();
            return null;
        }
        return _window?.Content;
    }
}

public class AndroidViewControlHandle : INativeControlHostDestroyableControlHandle
{
    public AndroidViewControlHandle(global::Android.Views.View view)
    {
        View = view;
    }

    public global::Android.Views.View View { get; }

    public IntPtr Handle => IntPtr.Zero;

    public string HandleDescriptor => "android.view.View";

    public void Destroy()
    {
    }
}
