using System.Threading.Tasks;
using Refit;
using DrateTo.ServiceInterfaces;

namespace DrateTo.CrossPlatform.Services;

[Headers("Authorization: Bearer")]
public interface IOutlookApi
{
    /// <summary>
    /// Without top=100, calendarview returns a smaller default page, and events beyond this page
    /// are not fetched here.
    /// </summary>
    [Get("/me/calendarview?$select=subject,start,end,bodyPreview&startDateTime={start}&endDateTime={end}&top=100")]
    Task<OutlookCalendarView> GetEvents(string start, string end);

    [Get("/me/calendars/{id}/calendarview?$select=subject,start,end,bodyPreview&startDateTime={start}&endDateTime={end}&top=100")]
    Task<OutlookCalendarView> GetEventsByCalendar(string id, string start, string end);

    [Get("/me/calendars")]
    Task<OutlookCalendars> GetCalendars();
}
