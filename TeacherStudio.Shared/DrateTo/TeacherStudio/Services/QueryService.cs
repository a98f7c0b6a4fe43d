using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Registered for reads; no caller uses a member yet.
/// </summary>
public class QueryService : IQueryService
{
}
