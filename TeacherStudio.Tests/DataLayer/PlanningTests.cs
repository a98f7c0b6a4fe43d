using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ViewModels;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// xUnit runs the classes of one collection one after another, never alongside each other, so tests
/// that touch shared process-wide state cannot collide.
/// </summary>
[Collection("HOME")]
public class PlanningTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task RemarksLessonPlanPreparationsAndLists()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Biologie", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var lesson = _app.Data.AddLesson(course, new DateTime(2024, 3, 12));

        var membership = _app.Data.GetCourseMembership(course, anna);
        membership.remark = "sitzt vorne";
        _app.Data.UpdateObject(membership);
        Assert.Equal("sitzt vorne", _app.Data.GetCourseMembership(course, anna).remark);

        // Marking Anna present creates the attendance row that the next lines read and annotate.
        await _app.Commands.UpdateAttendance(membership.id, lesson.id, 0, AttendanceStatusEnum.Present);
        var attendance = _app.Data.GetAttendance(course, anna, lesson, false);
        attendance.remark = "hat vorgetragen";
        _app.Data.UpdateObject(attendance);
        Assert.Equal("hat vorgetragen", _app.Data.GetAttendance(course, anna, lesson, true).remark);

        await _app.Commands.UpdateLessonPlan(lesson.id, "Zellen", "Aufbau der Pflanzenzelle");
        await _app.Commands.ChangeLessonPreparations(lesson.id, "Mikroskope");
        var read = _app.Data.GetAppointment(lesson.id);
        Assert.Equal(("Zellen", "Aufbau der Pflanzenzelle", "Mikroskope"), (read.descriptionShort, read.descriptionLong, read.preparations));

        // Each line of a to-do list is an entry of its own.
        await _app.Commands.AddTodoList(course.id, lesson.id, "Vorbereitung", lesson.firstDay, "Folien drucken\nZwiebeln kaufen\n");
        var todoList = _app.Data.GetTodoList(lesson);
        Assert.Equal(("Vorbereitung", course.id, lesson.firstDay), (todoList.title, todoList.courseFK, todoList.dueDate));
        // The trailing newline adds no empty entry. Entries come back joined with
        // Environment.NewLine, so input split on "\n" reads back with the platform's line break.
        Assert.Equal("Folien drucken" + Environment.NewLine + "Zwiebeln kaufen", _app.Data.GetTodos(todoList));

        // Passing -1 for course and lesson stores both foreign keys as null, giving a list that
        // belongs to no course.
        var general = await _app.Commands.AddTodoList(-1, -1, "Einkauf", new DateTime(2024, 3, 15), "Kreide");
        Assert.Equal((null, null, "Kreide"), (general.courseFK, general.appointmentFK, _app.Data.GetTodos(general)));
        var checklist = await _app.Commands.AddChecklist(course.id, "Einverständniserklärung", new DateTime(2024, 3, 20));
        // A new checklist has no entries, so GetTodos gives an empty string.
        Assert.Equal((course.id, "Einverständniserklärung", ""), (checklist.courseFK, checklist.title, _app.Data.GetTodos(checklist)));
    }

    // "Enter preparations" saved with nothing typed: the dialog's Save is refused, nothing is stored.
    [Fact]
    public async Task AnEmptyPreparationsSaveStoresNoList()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Biologie", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        var lesson = _app.Data.AddLesson(course, new DateTime(2024, 3, 12));
        ((ShellStandIns)_app.Get<IContentDialogService>()).Answer = text => true;

        _app.Get<IRequestScopeFactory>().CreateCourseAppointmentPreparations(course, lesson).ShowAddTodosCommand.Execute(null);

        // Not even an empty list may exist for the lesson.
        Assert.Null(_app.Data.GetTodoList(lesson));
    }
}
