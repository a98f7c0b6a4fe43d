using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using DrateTo.Common;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using SatialInterfaces.Controls.Calendar;
using TeacherStudio.Views;
using Xunit;
using CalendarMode = DrateTo.TeacherStudio.ViewModels.CalendarMode;

namespace TeacherStudio.Tests;

/// <summary>
/// The schedule page as the menu opens it: a weekly lesson series shows in the week calendar, and again a week on.
/// </summary>
[Collection("HOME")]
public class ScheduleViewTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [AvaloniaFact]
    public async Task AWeeklySeriesShowsInThisWeekAndTheNext()
    {
        await _app.Start();
        _app.Get<ITeacherStudioSettingsService>().CalendarMode = (int)CalendarMode.Week;
        // This is the Tuesday of the current week, so the series begins inside the week that is
        // shown first.
        var tuesday = DateTime.Today.StartOfWeek(DayOfWeek.Monday).AddDays(1);
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        await _app.Commands.AddLessons(course.id, "R101", tuesday, tuesday.AddDays(28), new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.EveryWeek, false);

        var page = new ScheduleView();
        await page.Init(null);
        var calendar = page.FindControl<ScheduleWeekView>("WeekView").FindControl<CalendarControl>("WeekCalendar");
        // Single fails if the week shows anything other than one lesson.
        Assert.Equal(tuesday.AddHours(8), Assert.Single(calendar.Items.Cast<AppointmentViewModel>()).Begin);

        ((ScheduleViewModel)page.DataContext).NextPageCommand.Execute(null);
        // The week view reads the next week on its own.
        for (var tries = 0; tries < 50 && calendar.CurrentWeek.Date != tuesday.AddDays(6); tries++)
            await Task.Delay(20);
        // tuesday + 6 days is next Monday, the week start the loop waits for. That loop does not
        // fail on its own; this assert does.
        Assert.Equal(tuesday.AddDays(7).AddHours(8), Assert.Single(calendar.Items.Cast<AppointmentViewModel>()).Begin);
    }
}
