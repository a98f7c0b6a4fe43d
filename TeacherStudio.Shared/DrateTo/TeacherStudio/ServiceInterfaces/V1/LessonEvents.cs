using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces.V1;

// The lesson and schedule commands as stored events, each carrying what DataService's handler of
// the same name takes.

public class AddLessons(int courseId, string room, DateTime startsAt, DateTime lastDay, TimeSpan startsAtTime, TimeSpan endsAtTime, AppointmentRuleRepetitionEnum repeat, bool isDouble) : CommandEvent
{
    public int CourseId { get; } = courseId;
    public string Room { get; } = room;
    public DateTime StartsAt { get; } = startsAt;
    public DateTime LastDay { get; } = lastDay;
    public TimeSpan StartsAtTime { get; } = startsAtTime;
    public TimeSpan EndsAtTime { get; } = endsAtTime;
    public AppointmentRuleRepetitionEnum Repeat { get; } = repeat;
    public bool IsDouble { get; } = isDouble;
}

/// <summary>
/// CommandService fills only one of Day, the StartTime/EndTime pair or Location per event, and
/// leaves the rest null.
/// </summary>
public class ChangeAppointment(int appointmentId, DateTime? day, TimeSpan? startTime, TimeSpan? endTime, string location) : CommandEvent
{
    public int AppointmentId { get; } = appointmentId;
    public DateTime? Day { get; } = day;
    public TimeSpan? StartTime { get; } = startTime;
    public TimeSpan? EndTime { get; } = endTime;
    public string Location { get; } = location;
}

/// <summary>
/// Changes the series from firstDay on; what is null stays as it is.
/// </summary>
public class ChangeAppointments(int appointmentRuleId, DateTime firstDay, DayOfWeek? dayOfWeek, TimeSpan? startTime, TimeSpan? endTime, string location) : CommandEvent
{
    public int AppointmentRuleId { get; } = appointmentRuleId;
    /// <summary>
    /// DateTime.MinValue here means the whole series, as CommandService's rule methods send it.
    /// </summary>
    public DateTime FirstDay { get; } = firstDay;
    public DayOfWeek? DayOfWeek { get; } = dayOfWeek;
    public TimeSpan? StartTime { get; } = startTime;
    public TimeSpan? EndTime { get; } = endTime;
    public string Location { get; } = location;
}

/// <summary>
/// IsCancelled false with a null Cancellation is how CommandService takes a cancellation back.
/// </summary>
public class CancelAppointment(int appointmentId, bool isCancelled, string cancellation) : CommandEvent
{
    public int AppointmentId { get; } = appointmentId;
    public bool IsCancelled { get; } = isCancelled;
    public string Cancellation { get; } = cancellation;
}

/// <summary>
/// Works like CancelAppointment over a range of days: true cancels, false accepts again.
/// </summary>
public class CancelDays(DateTime firstDay, DateTime lastDay, bool isCancelled, string cancellation) : CommandEvent
{
    public DateTime FirstDay { get; } = firstDay;
    public DateTime LastDay { get; } = lastDay;
    public bool IsCancelled { get; } = isCancelled;
    public string Cancellation { get; } = cancellation;
}
