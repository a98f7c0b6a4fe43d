using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    /// <summary>
    /// Declares no members of its own; it only provides ICalendarService on the desktop.
    /// </summary>
    public class CalendarService : ICalendarService
    {
    }
}
