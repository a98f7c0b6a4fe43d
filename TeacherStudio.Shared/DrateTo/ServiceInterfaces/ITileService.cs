namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Secondary tiles on the start screen.
/// </summary>
public interface ITileService
{
    bool IsPinned(string id);
    Task PinToStart(string id, string text, string arguments, Uri squareLogo150x150Logo, Uri wide310x150Logo, string backgroundColor);
    Task Unpin(string id);
}
