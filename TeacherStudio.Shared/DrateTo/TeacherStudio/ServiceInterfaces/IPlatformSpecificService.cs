namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// Work only one platform does.
/// </summary>
public interface IPlatformSpecificService
{
    /// <summary>
    /// Android: imports the file another app handed over (ActivityHelper.OpenFile).
    /// </summary>
    Task AndroidOpenFile();
}
