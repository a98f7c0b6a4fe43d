using System.Threading.Tasks;
using Refit;
using DrateTo.ServiceInterfaces;

namespace DrateTo.CrossPlatform.Services;

/// <summary>
/// The bearer token value is not fixed here; Refit's authorization header getter or an HTTP handler
/// has to fill it in, or every call goes out without credentials.
/// </summary>
[Headers("Authorization: Bearer")]
public interface IGoogleCalendarApi
{
    /// <summary>
    /// singleEvents=true expands recurring events into single instances, so each occurrence inside
    /// the start–end window comes back as its own event.
    /// </summary>
    [Get("/calendars/primary/events?singleEvents=true&timeMax={end}&timeMin={start}")]
    Task<GoogleCalendarEvents> GetEvents(string start, string end);

    [Get("/calendars/{calendarId}/events?singleEvents=true&timeMax={end}&timeMin={start}")]
    Task<GoogleCalendarEvents> GetEventsbyCalendar(string calendarId, string start, string end);

    [Get("/users/me/calendarList")]
    Task<GoogleCalendarLists> GetCalendars();
}
