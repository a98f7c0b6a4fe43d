// Stands in for what Android does when the user starts the app: the app's data folder (the local
// application data folder) and the shared storage's Download folder exist, as on a device; it
// creates the activity the program marks MainLauncher and calls its OnCreate. A file named on the
// command line is opened with the app as from another app a few seconds after the start, once the
// first page shows: Android hands the running activity an "open with" intent (OnNewIntent with the
// file's address as its data). The UI thread runs until the window is closed.
using System.Reflection;
using Android.App;
using Android.Content;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
Directory.CreateDirectory(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads));

var mainLauncher = Assembly.Load("TeacherStudio.Android").GetTypes()
    .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
Application.Context.StartActivity(new Intent(Application.Context, mainLauncher));

var closed = new CancellationTokenSource();
var window = (Window)TopLevel.GetTopLevel(((ISingleViewApplicationLifetime)Avalonia.Application.Current!.ApplicationLifetime!).MainView)!;
window.Closed += (_, _) => closed.Cancel();
if (args.Length > 0)
{
    var data = Android.Net.Uri.Parse(new Uri(Path.GetFullPath(args[0])).AbsoluteUri);
    DispatcherTimer.RunOnce(() => Application.Context.StartActivity(new Intent(Application.Context, mainLauncher).SetDataAndType(data, null)), TimeSpan.FromSeconds(3));
}
Dispatcher.UIThread.MainLoop(closed.Token);
