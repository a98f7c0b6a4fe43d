// Part of the SatialInterfaces.Controls.Calendar stand-in: lays the calendar's items out in day columns.
// Timed items go down their column by time of day (overlapping ones side by side), all-day items stack
// in the column of their Day.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace SatialInterfaces.Controls.Calendar;

internal class DaysPanel : Panel
{
    public const double FullDayRowHeight = 26;

    static DaysPanel()
    {
        AffectsParentArrange<DaysPanel>(AppointmentControl.BeginProperty, AppointmentControl.EndProperty);
        AffectsParentMeasure<DaysPanel>(FullDayAppointmentControl.DayProperty);
    }

    public IReadOnlyList<DateTime> Days { get; set; } = [];
    public double HourHeight { get; set; }
    public bool IsFullDayRow { get; set; }

    private int Column(Control child) => Days.ToList().IndexOf(child switch
    {
        FullDayAppointmentControl a => a.Day.Date,
        AppointmentControl a => a.Begin.Date,
        _ => DateTime.MinValue
    });

    protected override Size MeasureOverride(Size availableSize)
    {
        var width = double.IsInfinity(availableSize.Width) ? 700 : availableSize.Width;
        foreach (var child in Children)
            child.Measure(new Size(width / Math.Max(1, Days.Count), IsFullDayRow ? FullDayRowHeight : HourHeight));
        var rows = IsFullDayRow ? Children.GroupBy(Column).Where(g => g.Key >= 0).Select(g => g.Count()).DefaultIfEmpty(0).Max() : 0;
        return new Size(width, IsFullDayRow ? rows * FullDayRowHeight : 24 * HourHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var columnWidth = finalSize.Width / Math.Max(1, Days.Count);
        foreach (var column in Children.GroupBy(Column))
        {
            if (column.Key < 0)
            {
                foreach (var child in column)
                    child.Arrange(default);
                continue;
            }
            if (IsFullDayRow)
            {
                var row = 0;
                foreach (var child in column)
                    child.Arrange(new Rect(column.Key * columnWidth, row++ * FullDayRowHeight, columnWidth, FullDayRowHeight));
                continue;
            }
            // Each item takes the first lane that is free at its begin; the lanes share the column.
            var items = column.OfType<AppointmentControl>().OrderBy(a => a.Begin).ToList();
            var laneEnds = new List<DateTime>();
            var lanes = new Dictionary<AppointmentControl, int>();
            foreach (var item in items)
            {
                var lane = laneEnds.FindIndex(end => end <= item.Begin);
                if (lane < 0)
                {
                    lane = laneEnds.Count;
                    laneEnds.Add(item.End);
                }
                laneEnds[lane] = item.End;
                lanes[item] = lane;
            }
            var laneWidth = columnWidth / Math.Max(1, laneEnds.Count);
            foreach (var item in items)
            {
                var end = item.End.Date > item.Begin.Date ? item.Begin.Date.AddDays(1) : item.End;
                var top = item.Begin.TimeOfDay.TotalHours * HourHeight;
                var height = Math.Max((end - item.Begin).TotalHours * HourHeight, HourHeight / 4);
                item.Arrange(new Rect(column.Key * columnWidth + lanes[item] * laneWidth, top, laneWidth, height));
            }
        }
        return finalSize;
    }
}

/// <summary>
/// The lines between the days (and hours) of a DaysPanel, drawn beneath it.
/// </summary>
internal class DayLines(DaysPanel panel) : Control
{
    public override void Render(DrawingContext context)
    {
        var pen = new Pen(Brushes.LightGray, 1);
        var columnWidth = Bounds.Width / Math.Max(1, panel.Days.Count);
        for (var i = 1; i < panel.Days.Count; i++)
            context.DrawLine(pen, new Point(i * columnWidth, 0), new Point(i * columnWidth, Bounds.Height));
        if (!panel.IsFullDayRow)
            for (var hour = 1; hour < 24; hour++)
                context.DrawLine(pen, new Point(0, hour * panel.HourHeight), new Point(Bounds.Width, hour * panel.HourHeight));
    }
}
