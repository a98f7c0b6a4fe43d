using DrateTo.TeacherStudio.Models;
using Xunit;
using Repeat = DrateTo.TeacherStudio.Models.AppointmentRuleRepetitionEnum;

namespace TeacherStudio.Tests;

/// <summary>
/// Appointments without a course, deleting, and the double-lesson and blocking flags, in January
/// 2027; the 4th is a Monday.
/// </summary>
[Collection("HOME")]
public class ScheduleTests : IDisposable
{
    readonly DataLayerServices _app = new();
    static readonly TimeSpan Eight = new(8, 0, 0), EightFortyFive = new(8, 45, 0);

    public void Dispose() => _app.Dispose();

    /// <summary>
    /// Appointments are sorted by day and time, so the indices below name fixed appointments
    /// whatever order the store returns.
    /// </summary>
    List<Appointment> Appointments() => _app.Data.GetAppointments().OrderBy(appointment => appointment.FirstDayWithTime).ToList();

    /// <summary>
    /// In a TimeSpan format the colon must be escaped, and hh there means hours 0 to 23. A start of
    /// 14:00 shows as "14:00".
    /// </summary>
    static string Show(Appointment appointment) => $"{appointment.firstDay:dd.MM}-{appointment.lastDay:dd.MM} {appointment.startTime:hh\\:mm} {appointment.descriptionShort}";

    [Fact]
    public async Task AppointmentsAreAddedRetitledFromADayOnAndDeleted()
    {
        await _app.Start();
        // A weekly series from Monday the 4th to the 25th gives four meetings: the 4th, 11th, 18th
        // and 25th.
        await _app.Commands.AddAppointments("Konferenz", "Lehrerzimmer", new(2027, 1, 4), new(2027, 1, 25), new(14, 0, 0), new(15, 30, 0), Repeat.EveryWeek);
        // Zero start and end on a single day make an all-day appointment. Its last day reads as
        // the following day, so it shows as 29.01-30.01.
        await _app.Commands.AddAppointments("Zeugnisse", null, new(2027, 1, 29), new(2027, 1, 29), TimeSpan.Zero, TimeSpan.Zero, Repeat.Once);

        Assert.Equal(["04.01-04.01 14:00 Konferenz", "11.01-11.01 14:00 Konferenz", "18.01-18.01 14:00 Konferenz", "25.01-25.01 14:00 Konferenz",
            "29.01-30.01 00:00 Zeugnisse"], Appointments().Select(Show));
        Assert.True(Appointments()[4].isAllDay);
        // On the 11th only the weekly meeting applies, and because it has no course its Course is
        // null.
        Assert.Null(Assert.Single(_app.Data.GetCourseAppointmentAppointmentRules([new(2027, 1, 11)])).Course);

        var appointmentRuleId = Appointments()[0].appointmentruleFK;
        // Retitling from the 18th changes only the 18th and 25th. The rule reached through the 4th
        // keeps "Konferenz".
        await _app.Commands.ChangeAppointmentsTitleNotes(appointmentRuleId, "Zeugniskonferenz", "Noten mitbringen", new(2027, 1, 18));
        Assert.Equal(["Konferenz", "Konferenz", "Zeugniskonferenz", "Zeugniskonferenz"], Appointments().Take(4).Select(appointment => appointment.descriptionShort));
        Assert.Equal("Konferenz", _app.Data.GetAppointmentRule(Appointments()[0]).title);

        // This deletes the 18th and 25th, and the next line removes the single 4th.
        await _app.Commands.DeleteAppointments(appointmentRuleId, new(2027, 1, 18));
        await _app.Commands.DeleteAppointment(Appointments()[0].id);
        Assert.Equal(["11.01-11.01 14:00 Konferenz", "29.01-30.01 00:00 Zeugnisse"], Appointments().Select(Show));
        // Deleting from DateTime.MinValue removes every remaining appointment of the rule, and
        // afterwards the rule itself is gone too.
        await _app.Commands.DeleteAppointments(appointmentRuleId, DateTime.MinValue);
        await _app.Commands.DeleteAppointment(Appointments()[0].id);
        Assert.Empty(Appointments());
        // The lookup needs only the foreign key, so a bare appointment holding it is enough.
        Assert.Null(_app.Data.GetAppointmentRule(new Appointment { appointmentruleFK = appointmentRuleId }));
    }

    [Fact]
    public async Task ALessonIsDoubleOnItsOwnUntilItsSeriesChanges()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        // This creates lessons on the 4th, 11th and 18th.
        await _app.Commands.AddLessons(course.id, "R101", new(2027, 1, 4), new(2027, 1, 18), Eight, EightFortyFive, Repeat.EveryWeek, false);
        var lessons = Appointments();

        await _app.Commands.ChangeIsDouble(lessons[1].id, true);
        Assert.Equal([false, true, false], Appointments().Select(_app.Data.IsDoubleLesson));
        // The later change wins. The series change makes the 4th double, and switching the 18th
        // off afterwards keeps it single.
        await _app.Commands.ChangeAppointmentRuleIsDouble(lessons[0].appointmentruleFK, true);
        await _app.Commands.ChangeIsDouble(lessons[2].id, false);
        Assert.Equal([true, true, false], Appointments().Select(_app.Data.IsDoubleLesson));

        await _app.Commands.ChangeIsBlockingLessons(lessons[0].id, true);
        // Switching the series off also clears the flag the 4th was given on its own.
        await _app.Commands.ChangeAppointmentRuleIsBlockingLessons(lessons[0].appointmentruleFK, false);
        Assert.Equal([false, false, false], Appointments().Select(_app.Data.IsBlockingLessons));
    }
}
