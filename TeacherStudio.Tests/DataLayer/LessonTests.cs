using DrateTo.TeacherStudio.Models;
using Xunit;
using Repeat = DrateTo.TeacherStudio.Models.AppointmentRuleRepetitionEnum;

namespace TeacherStudio.Tests;

/// <summary>
/// Lesson series in January 2027; the 4th is a Monday.
/// </summary>
[Collection("HOME")]
public class LessonTests : IDisposable
{
    readonly DataLayerServices _app = new();
    static readonly TimeSpan Eight = new(8, 0, 0), EightFortyFive = new(8, 45, 0);

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// This gives five weekly Monday lessons, with both the first and the last day included.
    /// </summary>
    async Task<Course> CourseWithMondayLessons(bool isDouble = false)
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        await _app.Commands.AddLessons(course.id, "R101", new(2027, 1, 4), new(2027, 2, 1), Eight, EightFortyFive, Repeat.EveryWeek, isDouble);
        return course;
    }

    List<Appointment> Lessons(Course course) => _app.Data.GetAppointments(course, false).OrderBy(lesson => lesson.firstDay).ToList();

    /// <summary>
    /// The colon has to be escaped in a custom TimeSpan format.
    /// </summary>
    static string Show(Appointment lesson) => $"{lesson.firstDay:dd.MM} {lesson.startTime:hh\\:mm} {lesson.room}";

    [Fact]
    public async Task SeriesAreAddedWeeklyEveryTwoWeeksAndOnceAndADoubleLessonCountsAsOne()
    {
        var course = await CourseWithMondayLessons(isDouble: true);
        // Every two weeks from the first Tuesday gives three lessons, and the end day is included.
        await _app.Commands.AddLessons(course.id, "R102", new(2027, 1, 5), new(2027, 2, 2), new(10, 0, 0), new(11, 30, 0), Repeat.EveryTwoWeeks, false);
        await _app.Commands.AddLessons(course.id, "R103", new(2027, 1, 6), new(2027, 1, 6), Eight, EightFortyFive, Repeat.Once, false);

        var lessons = Lessons(course);
        Assert.Equal(["04.01 08:00 R101", "05.01 10:00 R102", "06.01 08:00 R103", "11.01 08:00 R101", "18.01 08:00 R101",
            "19.01 10:00 R102", "25.01 08:00 R101", "01.02 08:00 R101", "02.02 10:00 R102"], lessons.Select(Show));
        // Only the lessons of the series added as double count as double lessons. IsDoubleLesson
        // follows each lesson's own isDouble flag.
        Assert.Equal([true, false, false], lessons.Take(3).Select(_app.Data.IsDoubleLesson));
        lessons[0].isDouble = false;
        _app.Data.UpdateObject(lessons[0]);
        Assert.False(_app.Data.IsDoubleLesson(lessons[0]));
    }

    [Fact]
    public async Task AWeekShowsItsLessonsAndTheNextDateFollowsTheSeries()
    {
        var course = await CourseWithMondayLessons();
        var week = Enumerable.Range(0, 7).Select(day => new DateTime(2027, 1, 11).AddDays(day)).ToList();

        var shown = Assert.Single(_app.Data.GetCourseAppointmentAppointmentRules(week));
        Assert.Equal((new DateTime(2027, 1, 11), course.id, (int)Repeat.EveryWeek, new DateTime(2027, 1, 11)),
            (shown.Appointment.firstDay, shown.Course.id, shown.AppointmentRule.frequency, shown.LoadingDate));
        Assert.Equal(new DateTime(2027, 1, 18), _app.Data.CalculateNextDateTime(Repeat.EveryWeek, new(2027, 1, 11)));
        Assert.Equal(new DateTime(2027, 1, 25), _app.Data.CalculateNextDateTime(Repeat.EveryTwoWeeks, new(2027, 1, 11)));
        // Every work day from a Friday skips the weekend to the Monday. Every month keeps the day
        // of the month.
        Assert.Equal(new DateTime(2027, 1, 11), _app.Data.CalculateNextDateTime(Repeat.EveryWorkDay, new(2027, 1, 8)));
        Assert.Equal(new DateTime(2027, 2, 11), _app.Data.CalculateNextDateTime(Repeat.EveryMonth, new(2027, 1, 11)));
    }

    [Fact]
    public async Task OneLessonGetsAnotherDayTimeAndRoom()
    {
        var course = await CourseWithMondayLessons();
        var lesson = Lessons(course)[1];

        // Changing one lesson detaches it from its series, and the next lesson keeps the series
        // values.
        await _app.Commands.ChangeAppointmentDay(lesson.id, new(2027, 1, 13));
        await _app.Commands.ChangeAppointmentTime(lesson.id, new(9, 0, 0), new(9, 45, 0));
        await _app.Commands.ChangeAppointmentLocation(lesson.id, "Aula");

        lesson = _app.Data.GetAppointment(lesson.id);
        Assert.Equal(("13.01 09:00 Aula", new TimeSpan(9, 45, 0), true), (Show(lesson), lesson.endTime, lesson.isDisconnected));
        Assert.Equal("18.01 08:00 R101", Show(Lessons(course)[2]));
    }

    [Fact]
    public async Task TheWholeSeriesMovesToAnotherDayAndRoomPassingByALessonChangedOnItsOwn()
    {
        var course = await CourseWithMondayLessons();
        var lessons = Lessons(course);
        // This lesson is changed on its own, so the series change below leaves it on its Monday in
        // its own room.
        await _app.Commands.ChangeAppointmentLocation(lessons[4].id, "Aula");
        var appointmentRule = _app.Data.GetAppointmentRule(lessons[0]);

        await _app.Commands.ChangeAppointmentRuleDay(appointmentRule.id, DayOfWeek.Wednesday);
        await _app.Commands.ChangeAppointmentRuleLocation(appointmentRule.id, "R202");

        Assert.Equal(["06.01 08:00 R202", "13.01 08:00 R202", "20.01 08:00 R202", "27.01 08:00 R202", "01.02 08:00 Aula"], Lessons(course).Select(Show));
        appointmentRule = _app.Data.GetAppointmentRule(lessons[0]);
        // The rule's first and last days move to the Wednesday of their weeks.
        Assert.Equal((new DateTime(2027, 1, 6), new DateTime(2027, 2, 3), "R202"), (appointmentRule.firstDay, appointmentRule.lastDay, appointmentRule.room));
    }

    [Fact]
    public async Task TheSeriesChangesFromADateOn()
    {
        var course = await CourseWithMondayLessons();
        // The lessons are read again on each call, because each change from a date on splits the
        // series. Later lessons then belong to a new rule.
        int RuleOf(int lesson) => _app.Data.GetAppointmentRule(Lessons(course)[lesson]).id;

        await _app.Commands.ChangeAppointmentsTime(RuleOf(1), new(10, 0, 0), new(10, 45, 0), new(2027, 1, 11));
        await _app.Commands.ChangeAppointmentsLocation(RuleOf(2), "R303", new(2027, 1, 18));
        // The move to Friday shifts the remaining lessons forward in their weeks. The last one
        // falls after the old end.
        await _app.Commands.ChangeAppointmentsDay(RuleOf(3), DayOfWeek.Friday, new(2027, 1, 25));

        var lessons = Lessons(course);
        Assert.Equal(["04.01 08:00 R101", "11.01 10:00 R101", "18.01 10:00 R303", "29.01 10:00 R303", "05.02 10:00 R303"], lessons.Select(Show));
        var first = _app.Data.GetAppointmentRule(lessons[0]);
        var last = _app.Data.GetAppointmentRule(lessons[4]);
        // The first rule now ends the day before the change date and keeps the old start time.
        Assert.Equal((new DateTime(2027, 1, 4), new DateTime(2027, 1, 10), Eight), (first.firstDay, first.lastDay, first.startTime));
        Assert.Equal((new DateTime(2027, 1, 29), new DateTime(2027, 2, 5), "R303"), (last.firstDay, last.lastDay, last.room));
    }

    [Fact]
    public async Task LessonsAndDaysAreCancelledAndAccepted()
    {
        var course = await CourseWithMondayLessons();
        var lessons = Lessons(course);

        await _app.Commands.CancelAppointment(lessons[0].id, "Krank");
        // Both end days are included, so two lessons are cancelled.
        await _app.Commands.CancelDays(new(2027, 1, 11), new(2027, 1, 18), "Projektwoche");
        Assert.Equal(["Krank", "Projektwoche", "Projektwoche", null, null], Lessons(course).Select(lesson => lesson.isCancelled ? lesson.cancellation : null));

        await _app.Commands.AcceptAppointment(lessons[0].id);
        // Accepting a single day lifts only that lesson's cancellation.
        await _app.Commands.AcceptDays(new(2027, 1, 18), new(2027, 1, 18));
        Assert.Equal([false, true, false, false, false], Lessons(course).Select(lesson => lesson.isCancelled));
    }

    [Fact]
    public async Task ABlockingAppointmentCancelsTheLessonsItCovers()
    {
        await _app.Start();
        var appointmentRule = new AppointmentRule { title = "Klassenfahrt", firstDay = new(2027, 1, 11), lastDay = new(2027, 1, 16), isAllDay = true, cancelsLessons = true, frequency = (int)Repeat.Once };
        _app.Data.InsertObject(appointmentRule);
        var trip = new Appointment { appointmentruleFK = appointmentRule.id, firstDay = new(2027, 1, 11), lastDay = new(2027, 1, 16), isAllDay = true, descriptionShort = "Klassenfahrt" };
        _app.Data.InsertObject(trip);

        Assert.True(_app.Data.IsBlockingLessons(trip));
        // The last day is not covered: the day before it finds the trip, while the last day itself
        // finds nothing.
        Assert.Equal("Klassenfahrt", _app.Data.GetBlockerEvent(new(2027, 1, 15, 8, 0, 0), new(2027, 1, 15, 8, 45, 0))?.title);
        Assert.Null(_app.Data.GetBlockerEvent(new(2027, 1, 16, 8, 0, 0), new(2027, 1, 16, 8, 45, 0)));

        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        await _app.Commands.AddLessons(course.id, "R101", new(2027, 1, 4), new(2027, 2, 1), Eight, EightFortyFive, Repeat.EveryWeek, false);
        // Lessons added after the blocker are cancelled when they are made, with its title. Only
        // one lesson lies inside it.
        Assert.Equal([null, "Klassenfahrt", null, null, null], Lessons(course).Select(lesson => lesson.isCancelled ? lesson.cancellation : null));
    }

    [Fact]
    public async Task ALessonTellsTheGradesGivenInIt()
    {
        var course = await CourseWithMondayLessons();
        var student = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var lessons = Lessons(course);

        _app.Data.AddNewGrade(_app.Data.GetFinalScoreCriteria(course).id, "Vokabeltest", lessons[0].id, [student.id], course.id, false);

        // HasGrades returns the titles of the grades given in the lesson through its out
        // parameter.
        Assert.True(_app.Data.HasGrades(lessons[0], out var grades));
        Assert.Equal("Vokabeltest", grades);
        Assert.False(_app.Data.HasGrades(lessons[1], out grades));
    }
}
