// Stands in for TimePeriodLibrary.NET (not on the package source): only its time range, which
// ScheduleViewModel imports: the span of an appointment the week calendar draws.
namespace Itenso.TimePeriod;

public class TimeRange(DateTime start, DateTime end)
{
    public DateTime Start { get; } = start;
    public DateTime End { get; } = end;
}
