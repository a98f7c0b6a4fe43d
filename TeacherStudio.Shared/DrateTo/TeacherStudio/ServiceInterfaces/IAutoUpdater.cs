namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// Updates the app where the platform lets it; no shared code calls a member of it.
/// </summary>
public interface IAutoUpdater
{
}
