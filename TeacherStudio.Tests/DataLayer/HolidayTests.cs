using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The shipped lists hold 16 holidays of Berlin and 20 of Bayern in 2026 and 2027.
/// </summary>
[Collection("HOME")]
public class HolidayTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// These are cancellation texts in date order, with null for each lesson that is not cancelled.
    /// </summary>
    List<string> Cancellations(Course course)
        => _app.Data.GetAppointments(course, false).OrderBy(lesson => lesson.firstDay).Select(lesson => lesson.isCancelled ? lesson.cancellation : null).ToList();

    [Fact]
    public async Task TheRegionsHolidaysAreStoredShownAndCancelTheLessonsTheyCover()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        // Mondays 30 March, 6 April (Easter Monday) and 13 April 2026.
        await _app.Commands.AddLessons(course.id, "R101", new(2026, 3, 30), new(2026, 4, 13), new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.EveryWeek, false);

        // Storing the region's holidays cancels the lessons inside them, using the holiday title
        // as the text.
        await _app.Commands.ChangeHolidays("Berlin");

        var holidays = _app.Data.GetHolidaysFromDb();
        Assert.Equal(16, holidays.Count);
        var easter = holidays.First(holiday => holiday.title == "Ostern");
        // endsAt is the day after the last holiday day, so a one-day holiday ends one day after it
        // starts.
        Assert.Equal((new DateTime(2026, 4, 3), new DateTime(2026, 4, 7), "Berlin"), (easter.startsAt, easter.endsAt, easter.regionCode));
        var womensDay = holidays.First(holiday => holiday.title == "Internationaler Frauentag");
        Assert.Equal((new DateTime(2026, 3, 8), new DateTime(2026, 3, 9)), (womensDay.startsAt, womensDay.endsAt));
        Assert.Equal([null, "Ostern", null], Cancellations(course));

        var week = Enumerable.Range(0, 7).Select(day => new DateTime(2026, 3, 30).AddDays(day)).ToList();
        var shown = _app.Data.GetCourseAppointmentAppointmentRules(week);
        // The week holds one lesson and one holiday appointment without a course. The cancelled
        // lesson falls in the following week.
        Assert.Equal(2, shown.Count);
        var holiday = Assert.Single(shown, appointment => appointment.Course == null);
        Assert.Equal(("Ostern", true), (holiday.Appointment.descriptionShort, holiday.Appointment.isAllDay));
        Assert.True(_app.Data.IsBlockingLessons(holiday.Appointment));
    }

    [Fact]
    public async Task AnotherRegionReplacesTheHolidaysAndItsLessonsTakePlaceAgain()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        // Monday 8 March 2027 is Women's Day in Berlin, Monday 1 November All Saints' Day in Bayern.
        await _app.Commands.AddLessons(course.id, "R101", new(2027, 3, 8), new(2027, 3, 8), new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.Once, false);
        await _app.Commands.AddLessons(course.id, "R101", new(2027, 11, 1), new(2027, 11, 1), new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.Once, false);

        await _app.Commands.ChangeHolidays("Berlin");
        Assert.Equal(["Internationaler Frauentag", null], Cancellations(course));

        // Switching region removes the old region's holidays and lifts their cancellations before
        // the new ones apply.
        await _app.Commands.ChangeHolidays("Bayern");
        Assert.Equal([null, "Allerheiligen"], Cancellations(course));
        Assert.Equal(20, _app.Data.GetHolidaysFromDb().Count(holiday => holiday.regionCode == "Bayern"));
        // Each holiday is also stored as an appointment without a course, so there is one per
        // holiday.
        Assert.Equal(20, _app.Data.GetAppointments().Count(appointment => appointment.courseFK == null));

        await _app.Commands.ChangeHolidays("");
        Assert.Equal([null, null], Cancellations(course));
        Assert.Empty(_app.Data.GetHolidaysFromDb());
        // Only the two lessons remain, because the holiday appointments went with the holidays.
        Assert.Equal(2, _app.Data.GetAppointments().Count);
    }

    [Fact]
    public async Task TheChosenRegionsHolidaysAreStoredAtStartWhenTheListsAreNewer()
    {
        await _app.Start();
        Assert.Empty(_app.Data.GetHolidaysFromDb());
        var settings = _app.Get<ITeacherStudioSettingsService>();
        settings.Holiday = "Berlin";
        // A last update of MinValue makes the shipped lists count as newer. The next Start then
        // stores the chosen region's holidays and records HolidayUpdateTime.
        settings.LastHolidayUpdate = DateTime.MinValue;

        await _app.Start();

        Assert.Equal(16, _app.Data.GetHolidaysFromDb().Count);
        Assert.Equal(DataConstants.HolidayUpdateTime, _app.Get<ITeacherStudioSettingsService>().LastHolidayUpdate);
    }
}
