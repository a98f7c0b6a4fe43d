// Stands in for SatialInterfaces.Controls.Calendar's AppointmentControl and FullDayAppointmentControl:
// the items of the week calendar, holding the view's content; the calendar places them by Begin/End
// or, in the all-day row, by Day.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace SatialInterfaces.Controls.Calendar;

public class AppointmentControl : ContentControl
{
    public static readonly StyledProperty<DateTime> BeginProperty = AvaloniaProperty.Register<AppointmentControl, DateTime>(nameof(Begin));
    public static readonly StyledProperty<DateTime> EndProperty = AvaloniaProperty.Register<AppointmentControl, DateTime>(nameof(End));

    public AppointmentControl()
    {
        Background = new SolidColorBrush(Color.Parse("#CCE4F7"));
        BorderBrush = Brushes.SteelBlue;
        BorderThickness = new Thickness(1);
        Margin = new Thickness(1);
    }

    protected override Type StyleKeyOverride => typeof(ContentControl);

    public DateTime Begin { get => GetValue(BeginProperty); set => SetValue(BeginProperty, value); }
    public DateTime End { get => GetValue(EndProperty); set => SetValue(EndProperty, value); }
}

public class FullDayAppointmentControl : AppointmentControl
{
    public static readonly StyledProperty<DateTime> DayProperty = AvaloniaProperty.Register<FullDayAppointmentControl, DateTime>(nameof(Day));

    public DateTime Day { get => GetValue(DayProperty); set => SetValue(DayProperty, value); }
}
