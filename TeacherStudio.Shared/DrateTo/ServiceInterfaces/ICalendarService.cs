namespace DrateTo.ServiceInterfaces;

/// <summary>
/// The platform's calendar app. The platforms register it; no shared code calls a member of it.
/// </summary>
public interface ICalendarService
{
}
