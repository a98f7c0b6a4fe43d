// Stands in for the calendar endpoints of Microsoft Graph (/v1.0/me/calendars, /me/calendarview,
// /me/calendars/{id}/calendarview) and Google Calendar v3 (/calendar/v3/users/me/calendarList,
// /calendar/v3/calendars/{id}/events). A provider's calendars are the files of its folder
// (calendars/microsoft and calendars/google in the server's folder): one file per calendar, named
// after it (Work.json), holding its events as a JSON array of {"title", "description", "start",
// "end"}, start and end being a time with offset ("2026-12-15T14:00:00Z") or, for an all-day event,
// a date ("2026-12-15", end exclusive). The files are read at every request, so an event written
// there shows at the next fetch; POST /calendar-events/{microsoft|google}/{calendar} with one such
// event as its body adds it to that calendar's file. The calendar named "Calendar" is the default
// one (Graph's /me/calendarview, Google's "primary"), made empty at start when missing. A
// calendar's id is its name (base64url).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CloudServer;

public class Calendars(string root, SignIn signIn)
{
    public const string Default = "Calendar";

    public record Event(string Title, string? Description, string Start, string End);

    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { WriteIndented = true };
    readonly Lock _lock = new();

    public void Map(WebApplication app)
    {
        foreach (var provider in new[] { SignIn.Microsoft, SignIn.Google })
        {
            // Every account has its default calendar, at first without events.
            Directory.CreateDirectory(Path.Combine(root, provider));
            if (!System.IO.File.Exists(File(provider, Default)))
            {
                System.IO.File.WriteAllText(File(provider, Default)!, "[]");
            }
        }
        app.MapPost("/calendar-events/{provider}/{calendar}", AddEvent);
        app.MapGet("/v1.0/me/calendars", (HttpRequest request) => Authorized(request, SignIn.Microsoft, () => Results.Json(new
        {
            value = Names(SignIn.Microsoft).Select(name => new { id = Server.Encode(name), name, isDefaultCalendar = name == Default }),
        })));
        app.MapGet("/v1.0/me/calendarview", (HttpRequest request) => Authorized(request, SignIn.Microsoft, () => CalendarView(request, Default)));
        app.MapGet("/v1.0/me/calendars/{id}/calendarview", (HttpRequest request, string id) => Authorized(request, SignIn.Microsoft, () => CalendarView(request, Server.Decode(id))));
        app.MapGet("/calendar/v3/users/me/calendarList", (HttpRequest request) => Authorized(request, SignIn.Google, () => Results.Json(new
        {
            kind = "calendar#calendarList",
            items = Names(SignIn.Google).Select(name => new { kind = "calendar#calendarListEntry", id = Server.Encode(name), summary = name, primary = name == Default }),
        })));
        app.MapGet("/calendar/v3/calendars/{id}/events", (HttpRequest request, string id) => Authorized(request, SignIn.Google, () => GoogleEvents(request, id == "primary" ? Default : Server.Decode(id))));
    }

    IResult Authorized(HttpRequest request, string issuer, Func<IResult> answer)
        => signIn.IsAuthorized(request, issuer) ? answer() : Results.Json(new { error = new { code = 401, message = "Invalid Credentials" } }, statusCode: 401);

    IEnumerable<string> Names(string provider)
        => Directory.EnumerateFiles(Path.Combine(root, provider), "*.json").Select(file => Path.GetFileNameWithoutExtension(file)!).Order(StringComparer.Ordinal);

    string? File(string provider, string? name)
        => name != null && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "" ? Path.Combine(root, provider, name + ".json") : null;

    List<Event>? Events(string provider, string? name)
    {
        var file = File(provider, name);
        lock (_lock)
        {
            return file != null && System.IO.File.Exists(file) ? JsonSerializer.Deserialize<List<Event>>(System.IO.File.ReadAllText(file), Json) ?? [] : null;
        }
    }

    async Task<IResult> AddEvent(HttpRequest request, string provider, string calendar)
    {
        var file = provider is SignIn.Microsoft or SignIn.Google ? File(provider, calendar) : null;
        if (file == null)
        {
            return Results.BadRequest("/calendar-events/microsoft/{calendar} or /calendar-events/google/{calendar}");
        }
        Event? added;
        try
        {
            added = await request.ReadFromJsonAsync<Event>(Json);
            if (added?.Title == null || Parse(added.Start) == null || Parse(added.End) == null)
            {
                throw new JsonException();
            }
        }
        catch (JsonException)
        {
            return Results.BadRequest("{\"title\", \"description\", \"start\", \"end\"} with start and end a time with offset or a date (yyyy-MM-dd)");
        }
        lock (_lock)
        {
            var events = System.IO.File.Exists(file) ? JsonSerializer.Deserialize<List<Event>>(System.IO.File.ReadAllText(file), Json) ?? [] : [];
            events.Add(added);
            System.IO.File.WriteAllText(file, JsonSerializer.Serialize(events, Json));
        }
        return Results.Ok();
    }

    // (start, all day); a date alone is an all-day one, taken at midnight UTC.
    static (DateTime Time, bool AllDay)? Parse(string? value)
    {
        if (value == null)
        {
            return null;
        }
        if (DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var date))
        {
            return (date, true);
        }
        return DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var time) ? (time.UtcDateTime, false) : null;
    }

    // A range end of the query: Graph's come without offset (UTC); the app escapes the offset's
    // "+" of Google's by hand, and its client escapes that again, so it is unescaped once more.
    static DateTime? Bound(string? value)
        => string.IsNullOrEmpty(value) ? null : Parse(Uri.UnescapeDataString(value).Replace(' ', '+'))?.Time;

    // The events that overlap the range, by start.
    static IEnumerable<(Event Event, DateTime Start, DateTime End, bool AllDay)> Within(List<Event> events, DateTime? from, DateTime? to)
        => events.Select(e => (Event: e, Start: Parse(e.Start), End: Parse(e.End)))
            .Where(e => e.Start != null && e.End != null)
            .Select(e => (e.Event, Start: e.Start!.Value.Time, End: e.End!.Value.Time, e.Start.Value.AllDay))
            .Where(e => (from == null || e.End > from) && (to == null || e.Start < to))
            .OrderBy(e => e.Start);

    IResult CalendarView(HttpRequest request, string? name)
    {
        var events = Events(SignIn.Microsoft, name);
        if (events == null)
        {
            return Results.Json(new { error = new { code = "ErrorItemNotFound", message = "The specified object was not found in the store." } }, statusCode: 404);
        }
        DateTime? from = Bound(request.Query["startDateTime"]), to = Bound(request.Query["endDateTime"]);
        if (from == null || to == null)
        {
            return Results.Json(new { error = new { code = "ErrorInvalidParameter", message = "This request requires a time window specified by the query string parameters StartDateTime and EndDateTime." } }, statusCode: 400);
        }
        var top = int.TryParse(request.Query["$top"].FirstOrDefault() ?? request.Query["top"].FirstOrDefault(), out var given) ? given : 10;
        static object Time(DateTime utc) => new { dateTime = utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff"), timeZone = "UTC" };
        return Results.Json(new
        {
            value = Within(events, from, to).Take(top).Select(e => new
            {
                id = Server.Encode(name + "/" + e.Event.Title + "/" + e.Event.Start),
                subject = e.Event.Title,
                bodyPreview = e.Event.Description ?? "",
                isAllDay = e.AllDay,
                start = Time(e.Start),
                end = Time(e.End),
            }),
        });
    }

    IResult GoogleEvents(HttpRequest request, string? name)
    {
        var events = Events(SignIn.Google, name);
        if (events == null)
        {
            return Results.Json(new { error = new { code = 404, message = "Not Found" } }, statusCode: 404);
        }
        static JsonObject Time(DateTime utc, bool allDay) => allDay
            ? new JsonObject { ["date"] = utc.ToString("yyyy-MM-dd") }
            : new JsonObject { ["dateTime"] = Server.Time(utc), ["timeZone"] = "UTC" };
        return Results.Json(new
        {
            kind = "calendar#events",
            summary = name,
            items = Within(events, Bound(request.Query["timeMin"]), Bound(request.Query["timeMax"])).Select(e => new
            {
                kind = "calendar#event",
                id = Server.Encode(name + "/" + e.Event.Title + "/" + e.Event.Start),
                status = "confirmed",
                summary = e.Event.Title,
                description = e.Event.Description,
                start = Time(e.Start, e.AllDay),
                end = Time(e.End, e.AllDay),
            }),
        });
    }
}
