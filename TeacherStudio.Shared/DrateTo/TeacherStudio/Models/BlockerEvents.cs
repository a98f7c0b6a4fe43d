using System;

namespace DrateTo.TeacherStudio.Models;

public class BlockerEvents
{
    public int appointmentId { get; set; }
    public int appointmentRuleId { get; set; }
    public DateTime firstDay { get; set; }
    public DateTime lastDay { get; set; }
    public TimeSpan startTime { get; set; }
    public TimeSpan endTime { get; set; }
    public string title { get; set; }

    /// <summary>
    /// Start of the block as one moment: firstDay plus startTime; assumes firstDay carries no time
    /// of its own.
    /// </summary>
    public DateTime FirstDayWithTime { get { return firstDay + startTime; } }
    /// <summary>
    /// End of the block: the last day plus endTime.
    /// </summary>
    public DateTime LastDayWithTime { get { return lastDay + endTime; } }
}
