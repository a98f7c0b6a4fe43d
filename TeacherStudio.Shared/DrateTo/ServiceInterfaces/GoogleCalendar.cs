namespace DrateTo.ServiceInterfaces;

// Google Calendar v3 responses, read by Refit with System.Text.Json web defaults.

public class GoogleCalendarEvents
{
    public List<GoogleCalendarEvent> Items { get; set; }
}

public class GoogleCalendarEvent
{
    public string Summary { get; set; }

    public string Description { get; set; }

    public GoogleCalendarEventDateTime Start { get; set; }

    public GoogleCalendarEventDateTime End { get; set; }

    /// <summary>Copies Start and End too, so changing the copy's times leaves this event as it is.</summary>
    public GoogleCalendarEvent Clone()
    {
        var clone = (GoogleCalendarEvent)MemberwiseClone();
        clone.Start = Start == null ? null : new GoogleCalendarEventDateTime { Date = Start.Date, DateTime = Start.DateTime };
        clone.End = End == null ? null : new GoogleCalendarEventDateTime { Date = End.Date, DateTime = End.DateTime };
        return clone;
    }
}

/// <summary>All-day events carry only Date (yyyy-MM-dd); timed events only DateTime.</summary>
public class GoogleCalendarEventDateTime
{
    public DateTime? Date { get; set; }

    public DateTime? DateTime { get; set; }
}

public class GoogleCalendarLists
{
    public List<GoogleCalendarList> Items { get; set; }
}

public class GoogleCalendarList
{
    public string Id { get; set; }

    public string Summary { get; set; }
}
