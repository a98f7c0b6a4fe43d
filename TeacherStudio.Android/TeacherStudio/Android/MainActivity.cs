using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;

using Avalonia;
using Avalonia.Android;

using TeacherStudio.Controls;


namespace TeacherStudio.Android;

/// <summary>
/// SingleTask keeps one instance for file-open and sign-in intents. The listed configuration
/// changes are handled without recreating the activity.
/// </summary>
[Activity(
    Label = "TeacherStudio",
    Theme = "@style/MyTheme.NoActionBar",
    Icon = "@drawable/icon",
    MainLauncher = true,
    LaunchMode = LaunchMode.SingleTask,
    ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Navigation | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.UiMode | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
public partial class MainActivity : AvaloniaMainActivity<App>
{
    protected override AppBuilder CustomizeAppBuilder(AppBuilder builder)
    {
        Services.SentryInitializer.Init("https://YOUR_SENTRY_KEY@o0.ingest.de.sentry.io/0");

        // IoC registration is skipped in the designer.
        if (global::Avalonia.Controls.Design.IsDesignMode == false)
        {
            DrateTo.TeacherStudio.Droid.DroidIoC.Init();
        }

        // The native control factories are registered only after Avalonia setup, so they must not
        // be used before then.
        return base.CustomizeAppBuilder(builder).WithInterFont().AfterSetup(_ =>
        {
            NativeTextBox.GetImplementation = () => new DroidEditText();
            NativeMultilineTextBox.GetMultilineImplementation = () => new DroidEditTextMultiline();
            NativeWebView.GetImplementation = () => new Avalonia.Android.Controls.DroidWebView();
        });
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // MAUI Essentials needs this before WebAuthenticator and other Essentials APIs are used.
        Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
        IsRunning = true;
    }

    public static bool IsRunning { get; set; }
}
