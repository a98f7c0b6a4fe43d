namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// Work only one platform does; no shared code calls a member of it.
/// </summary>
public interface IPlatformSpecificService
{
}
