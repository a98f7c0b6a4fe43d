using System.Net.Http.Json;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using DrateTo.TeacherStudio.XamarinForms.Services;
using Microsoft.Extensions.DependencyInjection;
using SatialInterfaces.Controls.Calendar;
using TeacherStudio.Views;
using Xunit;
using CalendarMode = DrateTo.TeacherStudio.ViewModels.CalendarMode;

namespace TeacherStudio.Tests;

/// <summary>
/// Cloud calendars in the schedule (ScheduleViewModel as IoC makes it) against stubs/CloudServer:
/// connect (the launcher opens the sign-in, its redirect comes back to ContinueBrowserLogin as
/// App's OpenUri activation hands it over), choose calendars, refresh, disconnect.
/// </summary>
[Collection("HOME")]
public class CloudCalendarTests : IAsyncLifetime
{
    readonly DataLayerServices _app = new();
    readonly Browser _browser = new();
    /// <summary>
    /// Monday to Sunday of the current week, as LoadSchedule takes it; AddEvent picks a day by its
    /// index.
    /// </summary>
    readonly List<DateTime> _week = Enumerable.Range(0, 7).Select(i => DateTime.Today.StartOfWeek(DayOfWeek.Monday).AddDays(i)).ToList();
    LocalCloud _cloud;

    public async Task InitializeAsync() => _cloud = await LocalCloud.Start();

    public async Task DisposeAsync()
    {
        _app.Dispose();
        await _cloud.DisposeAsync();
    }

    // Puts a one-hour event on the week's given day into a calendar of the server (README's call).
    async Task AddEvent(string provider, string calendar, string title, int day)
    {
        // The day's own UTC offset keeps the event at 10:00 local time on either side of a
        // daylight-saving change.
        var start = new DateTimeOffset(_week[day].AddHours(10), TimeZoneInfo.Local.GetUtcOffset(_week[day]));
        using var client = new HttpClient { BaseAddress = new Uri(_cloud.Server.Urls.Single()) };
        (await client.PostAsJsonAsync($"/calendar-events/{provider}/{calendar}", new { title, start = start.ToString("o"), end = start.AddHours(1).ToString("o") })).EnsureSuccessStatusCode();
    }

    async Task<ScheduleViewModel> Connected(CloudProvider provider)
    {
        // The browser stub stands in for the launcher, so the sign-in runs against the local
        // server without a real browser.
        await _app.Start(services => services.AddSingleton<ILauncherService>(_browser).AddSingleton<IWebAuthenticationService, WebAuthenticationService>());
        var schedule = _app.Get<ScheduleViewModel>();
        await schedule.LoadSchedule(_week);
        schedule.SelectedProvider = schedule.CloudProviders.Single(p => p.CloudProvider == provider);
        await schedule.ConfirmConnectionToCalendar();
        // The redirect caught by the stub is handed over the way the app's OpenUri activation
        // would.
        await schedule.ContinueBrowserLogin(_browser.Redirect);
        Assert.True(schedule.IsSignedIn);
        // Sign-in starts a reload that is not awaited; without this wait the titles could be read
        // too early.
        await Refreshed(schedule);
        return schedule;
    }

    // Signing in and the refresh command reload the week without being awaited.
    static async Task Refreshed(ScheduleViewModel schedule)
    {
        // Polls for up to 250 × 20 ms, about 5 s, taking CanExecute turning true as the end of the
        // reload; on timeout the assertions that follow decide.
        for (var tries = 0; tries < 250 && !schedule.RefreshCalendarCommand.CanExecute(null); tries++)
            await Task.Delay(20);
    }

    static string[] CloudTitles(ScheduleViewModel schedule)
        => schedule.VisibleAppointments.Where(a => a.IsCloudAppointment).Select(a => a.Appointment.descriptionShort).Order().ToArray();

    [Theory]
    [InlineData(CloudProvider.Microsoft, CloudServer.SignIn.Microsoft)]
    [InlineData(CloudProvider.NewGoogle, CloudServer.SignIn.Google)]
    public async Task ChosenCalendarsShowTheirEventsBesideTheLessons(CloudProvider provider, string server)
    {
        await AddEvent(server, "Calendar", "Default", 1);
        await AddEvent(server, "Work", "Staff meeting", 2);
        await AddEvent(server, "Sports", "Match", 3);
        var schedule = await Connected(provider);
        // Before any calendars are chosen, only the default calendar is shown.
        Assert.Equal(["Default"], CloudTitles(schedule));
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        // A lesson on the same day as the Default event, so lessons and cloud events are shown
        // together.
        await _app.Commands.AddLessons(course.id, "R101", _week[1], _week[1], new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.Once, false);

        ((ShellStandIns)_app.Get<IContentDialogService>()).Answer = dialog =>
        {
            var calendars = ((ChooseCalendarsViewModel)dialog).Calendars;
            // The calendars load after the dialog opens, so all three are awaited for up to 5 s
            // before choosing.
            SpinWait.SpinUntil(() => calendars.Count == 3, 5000);
            calendars.Where(c => c.Title != "Sports").ToList().ForEach(c => c.IsSelected = true);
            return true;
        };
        schedule.ChooseCalendarsCommand.Execute(null);
        var settings = _app.Get<ITeacherStudioSettingsService>();
        // The command is not awaited; this waits until the choice has been written into the
        // Calendars setting before reloading.
        SpinWait.SpinUntil(() => settings.Calendars != "", 5000);
        await schedule.LoadSchedule(_week);

        Assert.Equal(["Default", "Staff meeting"], CloudTitles(schedule));
        Assert.Equal(course.id, schedule.VisibleAppointments.Single(a => !a.IsCloudAppointment).Course.id);
    }

    [Fact]
    public async Task RefreshBringsAnEventAddedOnTheServer()
    {
        var schedule = await Connected(CloudProvider.Microsoft);
        await AddEvent(CloudServer.SignIn.Microsoft, "Calendar", "Parents' evening", 4);
        await schedule.LoadSchedule(_week);
        // LoadSchedule alone does not fetch again: the event added after sign-in appears only
        // after a refresh.
        Assert.Empty(CloudTitles(schedule));

        schedule.RefreshCalendarCommand.Execute(null);
        await Refreshed(schedule);

        Assert.Equal(["Parents' evening"], CloudTitles(schedule));
    }

    [AvaloniaFact]
    public async Task DisconnectTakesTheEventsOutOfTheWeek()
    {
        await AddEvent(CloudServer.SignIn.Google, "Calendar", "Excursion", 2);
        var schedule = await Connected(CloudProvider.NewGoogle);
        // Week mode makes the page show the week view whose calendar is inspected below.
        _app.Get<ITeacherStudioSettingsService>().CalendarMode = (int)CalendarMode.Week;
        var page = new ScheduleView();
        await page.Init(null);
        new Window { Content = page }.Show();
        // Runs pending UI work so the calendar has its items before they are read.
        global::Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        var calendar = page.FindControl<ScheduleWeekView>("WeekView").FindControl<CalendarControl>("WeekCalendar");
        Assert.Equal("Excursion", Assert.Single(calendar.Items.Cast<AppointmentViewModel>()).Title);

        schedule.DisconnectFromCalendarCommand.Execute(null);
        // Disconnecting is not awaited; polls up to 100 × 20 ms for the calendar to empty.
        for (var tries = 0; tries < 100 && calendar.Items.Cast<object>().Any(); tries++)
            await Task.Delay(20);

        Assert.Empty(calendar.Items.Cast<AppointmentViewModel>());
        Assert.False(schedule.IsSignedIn);
    }

    /// <summary>
    /// The browser: it opens the sign-in address and keeps where it sends the app back to.
    /// </summary>
    class Browser : ILauncherService
    {
        public Uri Redirect { get; private set; }

        public async Task<bool> LaunchUriAsync(Uri uri)
        {
            Redirect = await LocalCloud.SignIn(uri);
            return true;
        }

        /// <summary>
        /// No file is ever launched in these tests.
        /// </summary>
        public Task<bool> LaunchFileAsync(IStorageFileWrapper file) => Task.FromResult(false);
    }
}
