namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// Uploads local changes on a timer while auto sync is on.
/// </summary>
public interface IAutoSyncService
{
    /// <summary>
    /// Starts the timer when auto sync is on and the provider is signed in.
    /// </summary>
    void Activate();
    void Deactivate();
    void Pause();
    void Resume();
    Task ForceAutoSync();

    /// <summary>
    /// The upload due when the app closes; waits for a sync still running.
    /// </summary>
    Task EnsureAutoSyncUploadOnClose(bool showUI);
}
