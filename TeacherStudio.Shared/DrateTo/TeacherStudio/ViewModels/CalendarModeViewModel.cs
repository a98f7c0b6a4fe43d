namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One entry of the schedule's calendar mode switcher.
/// </summary>
public class CalendarModeViewModel(CalendarMode mode, string title, string shortTitle, string icon)
{
    public CalendarMode Mode { get; } = mode;
    public string Title { get; } = title;
    public string ShortTitle { get; } = shortTitle;
    public string Icon { get; } = icon;
}
