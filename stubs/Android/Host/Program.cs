// Stands in for what Android does when the user starts the app: it creates the activity the
// program marks MainLauncher and calls its OnCreate; a file named on the command line is handed to
// the running activity as Android hands an "open with" intent (OnNewIntent with the file's
// address as its data). The UI thread then runs until the window is closed.
using System.Reflection;
using Android.App;
using Android.Content;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

var mainLauncher = Assembly.Load("TeacherStudio.Android").GetTypes()
    .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
Application.Context.StartActivity(new Intent(Application.Context, mainLauncher));

var closed = new CancellationTokenSource();
var window = (Window)TopLevel.GetTopLevel(((ISingleViewApplicationLifetime)Avalonia.Application.Current!.ApplicationLifetime!).MainView)!;
window.Closed += (_, _) => closed.Cancel();
if (args.Length > 0)
{
    var data = Android.Net.Uri.Parse(new Uri(Path.GetFullPath(args[0])).AbsoluteUri);
    window.Opened += (_, _) => Dispatcher.UIThread.Post(() =>
        Application.Context.StartActivity(new Intent(Application.Context, mainLauncher).SetDataAndType(data, null)), DispatcherPriority.Background);
}
Dispatcher.UIThread.MainLoop(closed.Token);
