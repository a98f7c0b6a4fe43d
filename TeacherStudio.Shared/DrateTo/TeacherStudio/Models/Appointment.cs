using SQLite;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// One occurrence of an AppointmentRule; isDisconnected marks one changed apart from its rule.
/// </summary>
public class Appointment : Model
{
    public int appointmentruleFK { get; set; }
    public int? courseFK { get; set; }
    public DateTime firstDay { get; set; }
    public DateTime lastDay { get; set; }
    public TimeSpan startTime { get; set; }
    public TimeSpan endTime { get; set; }
    public bool isAllDay { get; set; }
    public bool? isDouble { get; set; }

    /// <summary>
    /// Overrides the rule's cancelsLessons when set.
    /// </summary>
    public bool? cancelsLessons { get; set; }
    public bool isCancelled { get; set; }
    public string cancellation { get; set; }
    public bool isDisconnected { get; set; }
    public string room { get; set; }
    public string descriptionShort { get; set; }
    public string descriptionLong { get; set; }
    public string oneNotePage { get; set; }
    public string preparations { get; set; }

    [Ignore]
    public DateTime FirstDayWithTime => firstDay + startTime;

    [Ignore]
    public DateTime LastDayWithTime => lastDay + endTime;
}
