/*
 * Checks attendance handling over a real database. One test sets homework and material flags
 * through the command service and reads them back after a restart; the other drives an attendance
 * cell through its edit dialog.
 */
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ViewModels;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// Tests in one xUnit collection never run in parallel, and DataLayerServices changes the
/// process-wide HOME variable.
/// </summary>
[Collection("HOME")]
public class LessonAttendanceTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task HomeworkAndMaterialMarkedMissingInALessonAreKeptAndCounted()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff2196f3", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var membership = _app.Data.GetCourseMembership(course, anna);
        var lesson = _app.Data.AddLesson(course, new DateTime(2024, 3, 11));

        // Without an attendance in the lesson the student gets one, present.
        await _app.Commands.ChangeHomeworkMaterialMissing(membership.id, lesson.id, 0, true, true);
        var attendance = _app.Data.GetAttendance(course, anna, lesson, false);
        Assert.Equal((AttendanceStatusEnum.Present, true, true), (attendance.attendancestatusFK.GetAttendanceStatus(), attendance.homeworkMissing, attendance.materialsMissing));

        // With the record's id the call updates that record: homework goes back to not missing,
        // while material stays missing.
        await _app.Commands.ChangeHomeworkMaterialMissing(membership.id, lesson.id, attendance.id, false, true);
        // A new container over the same folders makes the counts read what was stored: 0 without
        // homework, 1 without material.
        await _app.Start();
        var attendances = new List<Attendance> { _app.Data.GetAttendance(course, anna, lesson, false) };
        Assert.Equal((0, 1), (_app.Data.GetNoHomeworkCount(attendances), _app.Data.GetNoMaterialCount(attendances)));
    }

    [Fact]
    public async Task TheAttendanceCellShowsTheStatusChosenForAStudentWithoutRecord()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff2196f3", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var cell = _app.Get<IRequestScopeFactory>().CreateAttendanceStatusCell(course, anna, _app.Data.AddLesson(course, new DateTime(2024, 3, 11)), null);
        ((ShellStandIns)_app.Get<IContentDialogService>()).Answer = dialog =>
        {
            // The dialog's data context is the edit view model. Choosing Late and returning false
            // closes the dialog without its primary button.
            var edit = (EditAttendanceViewModel)dialog;
            edit.ChangeAttendanceStatusCommand.Execute(edit.AttendanceStatuses.Single(status => status.Status == AttendanceStatusEnum.Late));
            return false;
        };

        // The cell starts as Present because it has no record. The platform here is not UWP, so
        // the cell refreshes itself after the edit and fetches the record the edit created.
        cell.ClickedCommand.Execute(null);

        Assert.Equal((true, false), (cell.IsLate, cell.IsPresent));
    }
}
