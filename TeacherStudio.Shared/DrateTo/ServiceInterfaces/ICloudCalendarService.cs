namespace DrateTo.ServiceInterfaces;

public interface ICloudCalendarService : ICloudProvider
{
    /// <summary>
    /// Completes an OAuth sign-in from the redirect URI, using the state and verifier that the
    /// login step returned.
    /// </summary>
    WebAuthenticationResponse ContinueLogin(Uri uri, string state, string codeVerifier);
}

public interface IOutlookService : ICloudCalendarService, IOAuthService
{
    Task<List<OutlookCalendar>> GetCalendars();
    Task<List<OutlookEvent>> GetEvents(string calendarId, DateTime start, DateTime end);
    Task<List<OutlookEvent>> GetEvents(DateTime start, DateTime end);
}

public interface IGoogleCalendarService : ICloudCalendarService, IOAuthService
{
    Task<List<GoogleCalendarList>> GetCalendars();
    Task<List<GoogleCalendarEvent>> GetEvents(DateTime start, DateTime end);
    Task<List<GoogleCalendarEvent>> GetEventsByCalendar(string calendarId, DateTime start, DateTime end);
}

public interface INewGoogleCalendarService : IGoogleCalendarService
{
}
