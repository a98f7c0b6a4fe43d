// Stands in for SatialInterfaces.Controls.Calendar's CalendarControl: a week calendar with one column
// per visible day (DaysPerWeek days from the FirstDayOfWeek on or before CurrentWeek, weekends left out
// unless WeekendIsVisible), the hours as rows (ZoomFactor scales their height), Items built with
// ItemTemplate into AppointmentControls, FullDayItems with FullDayItemTemplate into the all-day row.
using System.Collections;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Threading;

namespace SatialInterfaces.Controls.Calendar;

public class CalendarControl : UserControl
{
    public static readonly StyledProperty<IEnumerable?> ItemsProperty = AvaloniaProperty.Register<CalendarControl, IEnumerable?>(nameof(Items));
    public static readonly StyledProperty<IEnumerable?> FullDayItemsProperty = AvaloniaProperty.Register<CalendarControl, IEnumerable?>(nameof(FullDayItems));
    public static readonly StyledProperty<IDataTemplate?> ItemTemplateProperty = AvaloniaProperty.Register<CalendarControl, IDataTemplate?>(nameof(ItemTemplate));
    public static readonly StyledProperty<IDataTemplate?> FullDayItemTemplateProperty = AvaloniaProperty.Register<CalendarControl, IDataTemplate?>(nameof(FullDayItemTemplate));
    public static readonly StyledProperty<DateTime> CurrentWeekProperty = AvaloniaProperty.Register<CalendarControl, DateTime>(nameof(CurrentWeek), DateTime.Today);
    public static readonly StyledProperty<DayOfWeek> FirstDayOfWeekProperty = AvaloniaProperty.Register<CalendarControl, DayOfWeek>(nameof(FirstDayOfWeek), DayOfWeek.Monday);
    public static readonly StyledProperty<int> DaysPerWeekProperty = AvaloniaProperty.Register<CalendarControl, int>(nameof(DaysPerWeek), 7);
    public static readonly StyledProperty<bool> WeekendIsVisibleProperty = AvaloniaProperty.Register<CalendarControl, bool>(nameof(WeekendIsVisible), true);
    public static readonly StyledProperty<double> ZoomFactorProperty = AvaloniaProperty.Register<CalendarControl, double>(nameof(ZoomFactor), 1);

    private const double HourHeight = 50;
    private const double HourColumnWidth = 48;
    private readonly Grid _dayHeaders = new() { Margin = new Thickness(HourColumnWidth, 0, 0, 0) };
    private readonly DaysPanel _fullDay = new() { IsFullDayRow = true, Margin = new Thickness(HourColumnWidth, 0, 0, 0) };
    private readonly StackPanel _hours = new() { Width = HourColumnWidth };
    private readonly DaysPanel _timed = new();
    private readonly ScrollViewer _scrollViewer;
    private readonly DayLines _timedLines;

    public CalendarControl()
    {
        _timedLines = new DayLines(_timed);
        _scrollViewer = new ScrollViewer { Content = new DockPanel { Children = { _hours, new Panel { Children = { _timedLines, _timed } } } } };
        DockPanel.SetDock(_hours, Dock.Left);
        var layout = new DockPanel { Children = { _dayHeaders, _fullDay, _scrollViewer } };
        DockPanel.SetDock(_dayHeaders, Dock.Top);
        DockPanel.SetDock(_fullDay, Dock.Top);
        Content = layout;
        Rebuild();
        // Opens on the morning rather than at midnight.
        Dispatcher.UIThread.Post(() => _scrollViewer.Offset = new Vector(0, 7 * HourHeight * ZoomFactor), DispatcherPriority.Loaded);
    }

    public IEnumerable? Items { get => GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }
    public IEnumerable? FullDayItems { get => GetValue(FullDayItemsProperty); set => SetValue(FullDayItemsProperty, value); }
    public IDataTemplate? ItemTemplate { get => GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    public IDataTemplate? FullDayItemTemplate { get => GetValue(FullDayItemTemplateProperty); set => SetValue(FullDayItemTemplateProperty, value); }
    public DateTime CurrentWeek { get => GetValue(CurrentWeekProperty); set => SetValue(CurrentWeekProperty, value); }
    public DayOfWeek FirstDayOfWeek { get => GetValue(FirstDayOfWeekProperty); set => SetValue(FirstDayOfWeekProperty, value); }
    public int DaysPerWeek { get => GetValue(DaysPerWeekProperty); set => SetValue(DaysPerWeekProperty, value); }
    public bool WeekendIsVisible { get => GetValue(WeekendIsVisibleProperty); set => SetValue(WeekendIsVisibleProperty, value); }
    public double ZoomFactor { get => GetValue(ZoomFactorProperty); set => SetValue(ZoomFactorProperty, value); }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property.OwnerType == typeof(CalendarControl))
            Rebuild();
    }

    private List<DateTime> GetVisibleDays()
    {
        var first = CurrentWeek.Date.AddDays(-(((int)CurrentWeek.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
        return Enumerable.Range(0, Math.Max(1, DaysPerWeek)).Select(i => first.AddDays(i))
            .Where(day => WeekendIsVisible || (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday)).ToList();
    }

    private void Rebuild()
    {
        var days = GetVisibleDays();
        var hourHeight = HourHeight * ZoomFactor;

        _dayHeaders.ColumnDefinitions = new ColumnDefinitions(string.Join(",", days.Select(_ => "*")));
        _dayHeaders.Children.Clear();
        for (var i = 0; i < days.Count; i++)
        {
            var header = new TextBlock { Text = days[i].ToString("ddd d.M."), HorizontalAlignment = HorizontalAlignment.Center, FontWeight = days[i] == DateTime.Today ? Avalonia.Media.FontWeight.Bold : Avalonia.Media.FontWeight.Normal };
            Grid.SetColumn(header, i);
            _dayHeaders.Children.Add(header);
        }

        _hours.Children.Clear();
        for (var hour = 0; hour < 24; hour++)
            _hours.Children.Add(new TextBlock { Text = $"{hour:00}:00", Height = hourHeight, Margin = new Thickness(4, 0) });

        Fill(_timed, Items, ItemTemplate, days);
        _timed.HourHeight = hourHeight;
        Fill(_fullDay, FullDayItems, FullDayItemTemplate, days);
        _timedLines.InvalidateVisual();
    }

    private static void Fill(DaysPanel panel, IEnumerable? items, IDataTemplate? template, List<DateTime> days)
    {
        panel.Days = days;
        panel.Children.Clear();
        foreach (var item in items ?? Array.Empty<object>())
        {
            var control = template?.Build(item) ?? new AppointmentControl();
            control.DataContext = item;
            panel.Children.Add(control);
        }
        panel.InvalidateMeasure();
    }
}
