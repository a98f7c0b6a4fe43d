using SQLite;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// An AppointmentRule row or sync record of data model 15 or older: one start and end moment
/// and a repetition type instead of days, times and frequency.
/// </summary>
[Table("AppointmentRule")]
public class AppointmentRuleUntilDataModel15 : AppointmentRule
{
    public DateTime startsAt { get; set; }
    public DateTime endsAt { get; set; }

    /// <summary>
    /// The name of an AppointmentRuleRepetitionEnum member.
    /// </summary>
    public string repetitiontypeFK { get; set; }

    public bool LegacyIsAllDay() => startsAt.LegacyIsAllDay(endsAt);
}

/// <summary>
/// A sync record of data model 10 or older.
/// </summary>
[Table("AppointmentRule")]
public class AppointmentRuleUntilDataModel10 : AppointmentRuleUntilDataModel15
{
}
