using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Registered for the schedule's reads; no caller uses a member yet.
/// </summary>
public class ScheduleDataService : IScheduleDataService
{
}
