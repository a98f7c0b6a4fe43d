/*
 * Avalonia control that shows a schedule's appointments in a day or multi-day calendar grid
 * (WeekCalendar). The visible range comes from CurrentDate and the calendar mode, which is read
 * from the settings service on every call rather than cached. Changing CurrentDate or the
 * DataContext runs UpdateVisibleDates. That method builds the visible dates and has the
 * ScheduleViewModel load them. It then gives the grid timed items plus a separate per-day list of
 * all-day items.
 */
using Avalonia;
using Avalonia.Controls;
using DrateTo.Common;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using SatialInterfaces.Controls.Calendar;
using CalendarMode = DrateTo.TeacherStudio.ViewModels.CalendarMode;

namespace TeacherStudio.Views;

public partial class ScheduleWeekView : UserControl
{
    /// <summary>
    /// The default is computed once, when the type is initialized: today in Day mode, otherwise
    /// StartOfWeek(Monday) of today. Later mode changes do not alter it.
    /// </summary>
    public static readonly StyledProperty<DateTime> CurrentDateProperty = AvaloniaProperty.Register<ScheduleWeekView, DateTime>(
        nameof(CurrentDate),
        (CalendarMode)GetSettingsService().CalendarMode == CalendarMode.Day ? DateTime.Today : DateTime.Today.StartOfWeek(DayOfWeek.Monday)
    );

    public EventHandler? VisibleDatesChanged;

    public ScheduleWeekView()
    {
        InitializeComponent();
        // Skipped in design mode, so the designer preview does not resolve the settings service
        // through IoC.
        if (!Design.IsDesignMode)
        {
            CalendarMode calendarMode = (CalendarMode)IoC.GetService<ITeacherStudioSettingsService>().CalendarMode;
            WeekCalendar.DaysPerWeek = calendarMode.GetDesktopWeekViewColumns();
        }
    }

    public DateTime CurrentDate
    {
        get => GetValue(CurrentDateProperty);
        set => SetValue(CurrentDateProperty, value);
    }

    public ScheduleViewModel? Schedule => DataContext as ScheduleViewModel;

    private static ITeacherStudioSettingsService GetSettingsService() => IoC.GetService<ITeacherStudioSettingsService>();

    /// <summary>
    /// The reload is awaited before the grid's first weekday and current week are updated, so those
    /// settings change after the items are replaced.
    /// </summary>
    protected override async void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == CurrentDateProperty)
        {
            await UpdateVisibleDates();
            WeekCalendar.FirstDayOfWeek = GetFirstDayOfWeek();
            WeekCalendar.CurrentWeek = GetFirstVisibleDate();
        }
    }

    /// <summary>
    /// Day mode starts the grid on CurrentDate's own weekday, so a single column shows that day;
    /// every other mode starts on Monday.
    /// </summary>
    private DayOfWeek GetFirstDayOfWeek()
    {
        CalendarMode calendarMode = (CalendarMode)IoC.GetService<ITeacherStudioSettingsService>().CalendarMode;

        switch (calendarMode)
        {
            case CalendarMode.Day:

                return CurrentDate.DayOfWeek;

            case CalendarMode.WorkWeek:
            case CalendarMode.Week:
            case CalendarMode.Timetable:
            default:
                return DayOfWeek.Monday;
        }
    }

    /// <summary>
    /// Day mode shows CurrentDate itself; any other mode uses StartOfWeek with Monday applied to
    /// CurrentDate.
    /// </summary>
    private DateTime GetFirstVisibleDate()
    {
        CalendarMode calendarMode = (CalendarMode)IoC.GetService<ITeacherStudioSettingsService>().CalendarMode;

        switch (calendarMode)
        {
            case CalendarMode.Day:
                return CurrentDate;

            default:
                return CurrentDate.StartOfWeek(DayOfWeek.Monday);
        }
    }

    protected override async void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (Schedule is not null)
        {
            await UpdateVisibleDates();
        }
    }

    public async Task UpdateVisibleDates()
    {
        // Without a ScheduleViewModel as DataContext there is nothing to load, so the grid is left
        // unchanged.
        if (Schedule is null)
        {
            return;
        }

        DateTime firstVisibleDate = GetFirstVisibleDate();
        CalendarMode calendarMode = (CalendarMode)IoC.GetService<ITeacherStudioSettingsService>().CalendarMode;

        List<DateTime> visibleDates = new List<DateTime>();

        // Day adds 1 date, WorkWeek 5, SixDayWeek 6 and Week 7, all consecutive from the first
        // visible date; modes not listed add none.
        switch (calendarMode)
        {
            case CalendarMode.Day:
                visibleDates.Add(firstVisibleDate);
                break;

            case CalendarMode.WorkWeek:
                for (int i = 0; i < 5; i++)
                {
                    visibleDates.Add(firstVisibleDate.AddDays(i));
                }
                break;

            case CalendarMode.Week:
                for (int i = 0; i < 7; i++)
                {
                    visibleDates.Add(firstVisibleDate.AddDays(i));
                }
                break;

            case CalendarMode.SixDayWeek:
                for (int i = 0; i < 6; i++)
                {
                    visibleDates.Add(firstVisibleDate.AddDays(i));
                }
                break;
        }

        // VisibleAppointments is read only after LoadSchedule completes for these dates.
        await Schedule.LoadSchedule(visibleDates);

        var appointments = Schedule.VisibleAppointments;

        var requestScopeFactory = IoC.GetService<IRequestScopeFactory>();
        // Only timed appointments go to the main grid; the Select is deferred, so view models are
        // created when the grid enumerates Items.
        WeekCalendar.Items = appointments.Where(x => x.Appointment.isAllDay == false).Select(a => requestScopeFactory.CreateAppointment(a.Course, a.Appointment, a.AppointmentRule, a.IsCloudAppointment));


        List<AppointmentViewModel> items = new List<AppointmentViewModel>();

        DateTime? firstDay = visibleDates.First();
        var allDayAppointments = appointments.Where(x => x.Appointment.isAllDay).Distinct();

        for (int i = 0; i < visibleDates.Count; i++)
        {
            DateTime day = visibleDates[i];

            // Appointments spanning the day, with lastDay exclusive: firstDay 3rd and lastDay 5th
            // matches the 3rd and 4th but not the 5th. Birthdays sort first.
            var appointments1 = allDayAppointments.Where(a => a.Appointment.isAllDay && a.Appointment.firstDay <= day && a.Appointment.lastDay > day).DistinctBy(appointment => appointment.Appointment.id).OrderByDescending(appointment => appointment.IsBirthday);

            // Appointments not spanning the day but starting on it, or birthdays whose month and
            // day match in any year, ordered by start time. A birthday with firstDay 12 May 1990
            // appears on every 12 May.
            var appointments2 = allDayAppointments.Where(a => !(a.Appointment.firstDay <= day && a.Appointment.lastDay > day) && (a.Appointment.firstDay == day || (a.IsBirthday && a.Appointment.firstDay.Month == day.Month && a.Appointment.firstDay.Day == day.Day))).DistinctBy(appointment => appointment.Appointment.id).OrderBy(appointment => appointment.Appointment.startTime);

            foreach (var a in appointments1.Concat(appointments2).ToList())
            {
                AppointmentViewModel vm = requestScopeFactory.CreateAppointment(a.Course, a.Appointment, a.AppointmentRule, a.IsCloudAppointment);
                // A separate view model is made per day, so a multi-day appointment yields one
                // item per column, each tagged with its day.
                vm.FirstDay = day;
                items.Add(vm);
            }
        }

        WeekCalendar.FullDayItems = items;
    }

    /// <summary>
    /// Only the column count uses the calendarMode argument; the first visible date and first
    /// weekday read the mode from the settings service.
    /// </summary>
    internal async Task UpdateCalendarMode(CalendarMode calendarMode)
    {
        WeekCalendar.CurrentWeek = GetFirstVisibleDate();
        WeekCalendar.FirstDayOfWeek = GetFirstDayOfWeek();
        WeekCalendar.DaysPerWeek = calendarMode.GetDesktopWeekViewColumns();

        await UpdateVisibleDates();
    }
}
