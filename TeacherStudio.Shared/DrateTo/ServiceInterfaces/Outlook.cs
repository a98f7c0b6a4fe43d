namespace DrateTo.ServiceInterfaces;

// Microsoft Graph calendar responses, read by Refit with System.Text.Json web defaults.

public class OutlookCalendarView
{
    public List<OutlookEvent> Value { get; set; }
}

public class OutlookEvent
{
    public string Subject { get; set; }

    public string BodyPreview { get; set; }

    public OutlookDateTime Start { get; set; }

    public OutlookDateTime End { get; set; }

    /// <summary>Copies Start and End too, so changing the copy's times leaves this event as it is.</summary>
    public OutlookEvent Clone()
    {
        var clone = (OutlookEvent)MemberwiseClone();
        clone.Start = Start == null ? null : new OutlookDateTime { DateTime = Start.DateTime };
        clone.End = End == null ? null : new OutlookDateTime { DateTime = End.DateTime };
        return clone;
    }
}

/// <summary>Graph's dateTimeTimeZone; the time zone is UTC unless a Prefer header asks otherwise.</summary>
public class OutlookDateTime
{
    public DateTime DateTime { get; set; }
}

public class OutlookCalendars
{
    public List<OutlookCalendar> Value { get; set; }
}

public class OutlookCalendar
{
    public string Id { get; set; }

    public string Name { get; set; }
}
