namespace TeacherStudio.Services;

public enum NavigationDirection
{
    Forward,
    Backward
}

/// <summary>
/// Sent by the navigation service before and after a page is pushed or popped.
/// </summary>
public class NavigationEventArgs : EventArgs
{
    public NavigationEventArgs(NavigationDirection direction)
    {
        Direction = direction;
    }

    public NavigationDirection Direction { get; }
}
