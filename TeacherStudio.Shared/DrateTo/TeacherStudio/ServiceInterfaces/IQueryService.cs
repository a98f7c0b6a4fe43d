namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// Registered for reads; no caller uses a member yet.
/// </summary>
public interface IQueryService
{
}
