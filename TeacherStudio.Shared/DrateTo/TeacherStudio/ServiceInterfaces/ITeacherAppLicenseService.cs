namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// The app's licence over the store's purchases; no shared code calls a member of it.
/// </summary>
public interface ITeacherAppLicenseService
{
}
