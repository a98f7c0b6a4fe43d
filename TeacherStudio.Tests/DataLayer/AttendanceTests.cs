using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.Services;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// In the HOME collection, so it never runs in parallel with the other tests there.
/// </summary>
[Collection("HOME")]
public class AttendanceTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task StatusesHomeworkMaterialAndRemarkStatusesAreCounted()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff2196f3", GradingSystemEnum.Germany1To6);
        var anna = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        var membership = _app.Data.GetCourseMembership(course, anna);
        // Six lessons on separate days, one for each status below.
        var lessons = new[] { 11, 12, 13, 14, 15, 18 }.Select(day => _app.Data.AddLesson(course, new DateTime(2024, 3, day))).ToList();
        var statuses = new[] { AttendanceStatusEnum.Present, AttendanceStatusEnum.Missing, AttendanceStatusEnum.Excused,
            AttendanceStatusEnum.Late, AttendanceStatusEnum.ExcusedLate, AttendanceStatusEnum.Late };

        // A student without an attendance in the lesson gets one; then it is changed in place.
        for (var i = 0; i < lessons.Count; i++)
        {
            // An attendance id of 0 means there is none yet, so the membership and lesson ids
            // create one. The second call passes 0 for those two ids and changes the attendance by
            // its own id.
            await _app.Commands.UpdateAttendance(membership.id, lessons[i].id, 0, AttendanceStatusEnum.Missing);
            var attendance = _app.Data.GetAttendance(course, anna, lessons[i], false);
            await _app.Commands.UpdateAttendance(0, 0, attendance.id, statuses[i]);
        }
        // Read back in lesson order, each lesson holds the status set last.
        Assert.Equal(statuses, lessons.Select(lesson => _app.Data.GetAttendance(course, anna, lesson, false).attendancestatusFK.GetAttendanceStatus()));

        var first = _app.Data.GetAttendance(course, anna, lessons[0], false);
        first.homeworkMissing = true;
        first.materialsMissing = true;
        first.remark = "ohne Heft";
        _app.Data.UpdateObject(first);
        var second = _app.Data.GetAttendance(course, anna, lessons[3], false);
        second.homeworkMissing = true;
        _app.Data.UpdateObject(second);
        // Only "Mitarbeit" is shown in attendance; "Schwätzt" is counted but hidden.
        var star = new RemarkStatus { title = "Mitarbeit", icon = "star", showInAttendance = true };
        var talk = new RemarkStatus { title = "Schwätzt", showInAttendance = false };
        _app.Data.InsertObject(star);
        _app.Data.InsertObject(talk);
        _app.Data.InsertObject(new AttendanceRemark { attendanceFK = first.id, remarkStatusFK = star.id });
        _app.Data.InsertObject(new AttendanceRemark { attendanceFK = second.id, remarkStatusFK = star.id });
        _app.Data.InsertObject(new AttendanceRemark { attendanceFK = second.id, remarkStatusFK = talk.id });

        var attendances = (AttendancesDataService)_app.Get<IAttendancesDataService>();
        var sums = attendances.GetStudentAttendanceSumAggregate(course, new StudentCourseAggregate { Student = anna });
        // Missing counts both absences, late both late arrivals of the three (one excused).
        Assert.Equal((2, 1, 1, 3, 1), (sums.MissingCount, sums.MissingWithExcuseCount, sums.MissingNoExcuseCount, sums.LateCount, sums.LateExcusedCount));
        // Homework is missing in lessons one and four, materials only in lesson one.
        Assert.Equal((2, 1), (sums.NoHomeworkCount, sums.NoMaterialCount));
        // "Mitarbeit" is on two attendances and "Schwätzt" on one. The stored icon name comes back
        // mapped, and a status without an icon gives null.
        Assert.Equal([("Mitarbeit", 2, "\ue1ce"), ("Schwätzt", 1, null)], sums.RemarksStatuus.Select(s => (s.RemarkStatus.title, s.Sum, s.Icon)));
        // Only statuses with showInAttendance set are visible.
        Assert.Equal(["Mitarbeit"], attendances.GetVisibleRemarkStatuus().Select(s => s.title));

        // Every lesson with more than "present" is noteworthy; text-only remark statuses join the remark.
        var noteworthy = attendances.GetNoteworthyStudentLessonsAggregate(course, anna).Lessons;
        // All six lessons are listed. Lesson one is Present but counts through its missing
        // homework and materials, its remark and its remark status.
        Assert.Equal(lessons.Select(lesson => lesson.id), noteworthy.Select(lesson => lesson.Appointment.id));
        // A remark status with an icon does not join the remark text, so lesson one keeps only its
        // own text.
        Assert.Equal("ohne Heft", noteworthy[0].Remarks);
        // Lesson four has no remark text, so the text-only status alone fills it.
        Assert.Equal("Schwätzt", noteworthy[3].Remarks);
    }
}

/// <summary>
/// Lessons for the tests, written as rows.
/// </summary>
static class GradingTestData
{
    /// <summary>
    /// Adds a one-off rule with its single appointment, 8:00 to 8:45. The rule is inserted first
    /// because the appointment refers to its id.
    /// </summary>
    public static Appointment AddLesson(this IDataService data, Course course, DateTime day)
    {
        var rule = new AppointmentRule { courseFK = course.id, firstDay = day, lastDay = day, startTime = new TimeSpan(8, 0, 0), endTime = new TimeSpan(8, 45, 0), frequency = (int)AppointmentRuleRepetitionEnum.Once };
        data.InsertObject(rule);
        var lesson = new Appointment { appointmentruleFK = rule.id, courseFK = course.id, firstDay = day, lastDay = day, startTime = rule.startTime, endTime = rule.endTime };
        data.InsertObject(lesson);
        return lesson;
    }
}
