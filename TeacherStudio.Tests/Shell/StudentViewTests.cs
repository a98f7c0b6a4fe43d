using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Views;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The student page as a course's students list opens it: the course remark written there is kept
/// for the next opening, and the attendance set in the lessons is counted.
/// </summary>
[Collection("HOME")]
public class StudentViewTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [AvaloniaFact]
    public async Task CourseRemarkIsKeptAndAbsencesAreCounted()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Berg", course);
        var lesson = _app.Data.AddLesson(course, new DateTime(2027, 1, 4));
        await _app.Commands.UpdateAttendance(_app.Data.GetCourseMembership(course, anna).id, lesson.id, 0, AttendanceStatusEnum.Missing);

        var page = await Open($"{course.id}___{anna.id}");
        Assert.Equal(1, ((StudentDetailAttendanceSumsViewModel)page.FindControl<StudentDetailAttendanceSumsView>("AttendanceSums").DataContext).MissingNoExcuseCount);
        Assert.Equal("1 (100%)", ((StudentInCourseViewModel)page.DataContext).CourseStudentMissingNoExcuseCountPercent);

        // What is in the editor is saved when the page is left (unload), the editor loses focus or the app sleeps.
        var remarks = page.GetLogicalDescendants().OfType<RemarksView>().Single();
        remarks.FindControl<TextBox>("CourseRemarksEditorDefault").Text = "sits in front";
        remarks.SaveRemarksChanges();

        Assert.Equal("sits in front", ((StudentInCourseViewModel)(await Open($"{course.id}___{anna.id}")).DataContext).CourseRemark);
    }

    static async Task<StudentView> Open(string parameter)
    {
        var page = new StudentView();
        await page.Init(parameter);
        return page;
    }
}
