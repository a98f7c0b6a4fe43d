using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The seating plan as the course opens it: three students seated, one moved, one unseated; then the
/// lesson's attendance shows the seated two on their seats, and attendance taken on a seat shows there.
/// </summary>
[Collection("HOME")]
public class SeatingPlanTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task SeatedMovedAndUnseatedStudentsShowOnTheLessonsPlanWithTheirAttendance()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff2196f3", GradingSystemEnum.Germany1To6);
        foreach (var (first, last) in new[] { ("Anna", "Meyer"), ("Ben", "Kurz"), ("Cem", "Yilmaz") })
            await _app.Commands.AddNewStudentToCourse(first, last, course);
        var lesson = _app.Data.AddLesson(course, DateTime.Today);

        var plan = _app.Get<EditSeatingPlanViewModel>();
        plan.Init(course.id);
        foreach (var (name, seat) in new[] { ("Anna", 0), ("Ben", 1), ("Cem", 2) })
        {
            plan.SelectedStudent = plan.UnseatedStudents.Single(student => student.FirstName == name);
            plan.SeatStudentCommand.Execute(plan.Seats[seat]);
        }
        // A click on a taken seat chooses its student: Anna moves to the second row, Cem leaves the plan.
        plan.SeatStudentCommand.Execute(plan.Seats[0]);
        plan.SeatStudentCommand.Execute(plan.Seats[plan.Columns]);
        plan.SeatStudentCommand.Execute(plan.Seats[2]);
        plan.UnseatStudentCommand.Execute(null);

        var again = _app.Get<EditSeatingPlanViewModel>();
        again.Init(course.id);
        Assert.Equal([("Ben", 1, 0), ("Anna", 0, 1)], again.Seats.Where(seat => seat.Student != null).Select(seat => (seat.Student.FirstName, seat.Column, seat.Row)));
        Assert.Equal("Cem", Assert.Single(again.UnseatedStudents).FirstName);

        // The lesson page's attendance tab, as CourseAppointmentViewModel makes and loads it.
        var attendances = _app.Get<IRequestScopeFactory>().CreateCourseAppointmentAttendances(course, lesson);
        await attendances.LoadAsync();
        Assert.Equal([("Ben", 1, 0), ("Anna", 0, 1)], attendances.SeatingPlan.Seats.Where(seat => !seat.IsEmpty).Select(seat => (seat.Lesson.Lesson.Student.firstName, seat.Column, seat.Row)));

        // What the attendance dialog of Ben's seat does when "missing" is chosen.
        var ben = attendances.SeatingPlan.Seats.Single(seat => seat.Column == 1 && seat.Row == 0).Lesson.Lesson;
        var edit = _app.Get<IRequestScopeFactory>().CreateNewAttendanceEdit(course, ben.Student, lesson, ben.Attendance, _app.Data.GetCourseMembership(course, ben.Student));
        edit.ChangeAttendanceStatusCommand.Execute(edit.AttendanceStatuses.Single(status => status.Status == AttendanceStatusEnum.Missing));
        SeatViewModel bensSeat() => attendances.SeatingPlan.Seats.Single(seat => seat.Column == 1 && seat.Row == 0);
        for (var tries = 0; tries < 50 && bensSeat().Lesson.Attendance.AttendanceStatus != AttendanceStatusEnum.Missing; tries++)
            await Task.Delay(20);
        Assert.Equal(AttendanceStatusEnum.Missing, bensSeat().Lesson.Attendance.AttendanceStatus);
    }

    /// <summary>
    /// The lesson's grading tab: after "Grade now" a student missing in the lesson has no record; a
    /// grade given in the dialog of that student's cell shows in the cell once the dialog closes.
    /// </summary>
    [Fact]
    public async Task GradeChosenForAStudentWithoutRecordShowsInTheLessonsGradeCell()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7c", "#ff2196f3", GradingSystemEnum.Germany1To6);
        await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var ben = await _app.Commands.AddNewStudentToCourse("Ben", "Kurz", course);
        var lesson = _app.Data.AddLesson(course, DateTime.Today);
        await _app.Commands.UpdateAttendance(_app.Data.GetCourseMembership(course, ben).id, lesson.id, 0, AttendanceStatusEnum.Missing);
        var factory = _app.Get<IRequestScopeFactory>();
        var grading = factory.CreateCourseAppointmentGrading(course, lesson);
        await grading.LoadAsync();

        var gradeNow = factory.CreateAddGradeDialog(course, lesson);
        gradeNow.PreventNavigation = true;
        gradeNow.SaveCommand.Execute(null);
        await grading.LoadAsync();
        var row = grading.Students.Single(student => student.Lesson.Student.id == ben.id);
        var cell = Assert.Single(row.Grades);
        Assert.Equal("-", cell.DisplayGrade);

        // The stand-in dialog closes at once: the grade is given first, as the cell's dialog gives it.
        var dialog = factory.CreateStudentInCourseAppointmentGrade(course, lesson, ben, row.Lesson.Attendance, cell.GradingCriteria, null, _app.Data.GetCourseMembership(course, ben));
        dialog.ChooseGradeCommand.Execute(dialog.GradesToChoose[3]);
        cell.ClickedCommand.Execute(null);
        Assert.Equal("4", cell.DisplayGrade);
    }
}
