namespace DrateTo.TeacherStudio.Models;

public static class AppointmentExtensions
{
    /// <summary>
    /// How data model 15 and online calendars mark a whole-day appointment: it starts and ends at
    /// midnight, at least one day apart.
    /// </summary>
    public static bool LegacyIsAllDay(this DateTime startsAt, DateTime endsAt)
    {
        return startsAt.TimeOfDay == TimeSpan.Zero && endsAt.TimeOfDay == TimeSpan.Zero && endsAt > startsAt;
    }

    /// <summary>
    /// The repetition named by a data model 15 repetitiontypeFK; Unknown when there is none.
    /// </summary>
    public static AppointmentRuleRepetitionEnum GetAppointmentRuleRepetition(this string repetitionType)
    {
        return Enum.TryParse(repetitionType, true, out AppointmentRuleRepetitionEnum repetition)
            ? repetition
            : AppointmentRuleRepetitionEnum.Unknown;
    }

    /// <summary>
    /// Whether a rule with this repetition has more than one appointment, so it needs a last day.
    /// </summary>
    public static bool IsRepeating(this AppointmentRuleRepetitionEnum repetition)
    {
        return repetition is not (AppointmentRuleRepetitionEnum.Unknown or AppointmentRuleRepetitionEnum.Once
            or AppointmentRuleRepetitionEnum.OneDay);
    }
}
