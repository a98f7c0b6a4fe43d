namespace DrateTo.ServiceInterfaces;

public interface ITimerService
{
    IDispatcherTimer CreateDispatcherTimer();
}

/// <summary>
/// A timer that ticks on the UI thread.
/// </summary>
public interface IDispatcherTimer
{
    TimeSpan Interval { get; set; }
    event EventHandler<object> Tick;
    void Start();
    void Stop();
}
