namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// Registered for the schedule's reads; no caller uses a member yet.
/// </summary>
public interface IScheduleDataService
{
}
