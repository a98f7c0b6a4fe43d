namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Registered by IoC; no code calls a member of it.
/// </summary>
public class ApplicationStateService
{
}
