// Stands in for TimePeriodLibrary.NET (not on the package source): only the time range it offers.
namespace Itenso.TimePeriod;

/// <summary>
/// Stands in for the time range of the Itenso time period library (TimePeriodLibrary.NET), which
/// ScheduleViewModel imports: the span of an appointment the week calendar draws.
/// </summary>
public class TimeRange(DateTime start, DateTime end)
{
    public DateTime Start { get; } = start;
    public DateTime End { get; } = end;
}
