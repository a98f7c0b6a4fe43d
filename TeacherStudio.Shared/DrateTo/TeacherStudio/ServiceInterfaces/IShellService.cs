namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// The window around the pages; no shared code calls a member of it.
/// </summary>
public interface IShellService
{
}
