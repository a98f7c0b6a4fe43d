namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Runs work on the UI thread.
/// </summary>
public interface IDispatcherService
{
    /// <summary>
    /// Queues the action and returns at once; with forceDispatch it is queued even when called
    /// on the UI thread.
    /// </summary>
    void BeginInvoke(Action action, bool forceDispatch = false);

    Task<T> Invoke<T>(Func<Task<T>> func);
}
