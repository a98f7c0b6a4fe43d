using System;
using System.Threading.Tasks;
using Avalonia.Threading;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services;

/// <summary>
/// Runs work on Avalonia's UI thread.
/// </summary>
public class AvaloniaDispatcherService : IDispatcherService
{
    public void BeginInvoke(Action action, bool forceDispatch = false)
    {
        if (!forceDispatch && Dispatcher.UIThread.CheckAccess())
            action();
        else
            Dispatcher.UIThread.Post(action);
    }

    public Task<T> Invoke<T>(Func<Task<T>> func)
    {
        return Dispatcher.UIThread.InvokeAsync(func);
    }
}
