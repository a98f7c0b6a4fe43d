namespace DrateTo.Common
{
    public delegate void TimerCallback(object? state);

    
    /// <summary>
    /// Normal equals zero, so defaults; members aren't ordered by size.
    /// </summary>
    public enum UiScaling
    {
        Normal,
        Tiny,
        Small,
        Large,
        Huge
    }
}
