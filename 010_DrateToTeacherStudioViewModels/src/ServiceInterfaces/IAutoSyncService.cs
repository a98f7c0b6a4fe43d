namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// Uploads local changes on a timer while auto sync is on.
/// </summary>
public interface IAutoSyncService
{
    void Pause();
    void Resume();
    Task ForceAutoSync();
}
