namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Stored as int in the settings (CalendarMode); 0, the default, is Day.
/// </summary>
public enum CalendarMode
{
    Day,
    Week,
    WorkWeek,
    Month,
    Timetable,
    SixDayWeek,
    Nav
}

public static class CalendarModeExtensions
{
    /// <summary>
    /// Columns of the desktop week calendar: the days each mode shows.
    /// </summary>
    public static int GetDesktopWeekViewColumns(this CalendarMode calendarMode) => calendarMode switch
    {
        CalendarMode.Day => 1,
        CalendarMode.WorkWeek => 5,
        CalendarMode.SixDayWeek => 6,
        _ => 7
    };
}
