using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Xunit;

namespace TeacherStudio.Tests;

[Collection("HOME")]
public class CourseTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task CourseIsCreatedEditedHiddenAndDeleted()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Deutsch 6a", "#ff8bc34a", GradingSystemEnum.Germany15Points);

        var read = _app.Data.GetCourse(course.id);
        Assert.Equal(("Deutsch 6a", "#ff8bc34a"), (read.title, read.courseColor));
        Assert.Equal(GradingSystemEnum.Germany15Points, _app.Data.GetGradingSystem(read));
        // A new course starts with 7 grading criteria.
        Assert.Equal(7, _app.Data.GetGradingCriterias(read).Count);

        await _app.Commands.EditCourse(course.id, "Deutsch 7a", "D7", "#ff795548");
        read = _app.Data.GetCourse(course.id);
        Assert.Equal(("Deutsch 7a", "D7", "#ff795548"), (read.title, read.courseId, read.courseColor));

        await _app.Commands.HideCourse(course.id);
        // The second flag of GetCourses includes hidden courses.
        Assert.Empty(_app.Data.GetCourses(false, false));
        Assert.True(Assert.Single(_app.Data.GetCourses(false, true)).isHidden);
        await _app.Commands.ShowCourse(course.id);
        Assert.Single(_app.Data.GetCourses(false, false));

        var student = await _app.Commands.AddNewStudentToCourse("Anna", "Meyer", course);
        // Deleting the course removes it, its criteria and its tree entry, but keeps the student.
        await _app.Commands.DeleteCourse(course.id, false);
        Assert.Null(_app.Data.GetCourse(course.id));
        Assert.Empty(_app.Get<ICourseDataService>().GetCourseTree().RunningCourses);
        Assert.Empty(_app.Data.GetGradingCriterias(read));
        Assert.NotNull(_app.Data.GetStudent(student.id));
    }

    [Fact]
    public async Task CourseIsContinuedIntoANewTermAndTheLastTermDeleted()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Geschichte", "#ff9c27b0", GradingSystemEnum.Germany1To6);
        var student = await _app.Commands.AddNewStudentToCourse("Leon", "Park", course);
        await _app.Commands.AddNewGradeAtDate(_app.Data.GetGradingCriterias(course).Last().id, "Quiz", course.id, DateTime.Today, -1, -1, 1);

        var term = await _app.Commands.ContinueCourse(course.id);

        // Both terms report the same chain, root first, whichever end it is read from.
        Assert.Equal([course.id, term.id], _app.Data.GetTerms(course).Select(c => c.id));
        Assert.Equal([course.id, term.id], _app.Data.GetTerms(term).Select(c => c.id));
        Assert.Equal(course.id, _app.Data.GetRootCourse(term).id);
        Assert.False(_app.Data.IsLastTerm(course));
        Assert.True(_app.Data.IsLastTerm(term));
        Assert.Equal("Geschichte", term.title);
        Assert.Equal(student.id, Assert.Single(_app.Data.GetStudents(term)).id);
        Assert.Equal(7, _app.Data.GetGradingCriterias(term).Count);
        // The new term copies the 7 criteria as categories only, without the grade under the last
        // one.
        Assert.All(_app.Data.GetGradingCriterias(term), gradingCriteria => Assert.True(gradingCriteria.isCategory));
        // Only the newest term counts as running.
        Assert.Equal(term.id, Assert.Single(_app.Get<ICourseDataService>().GetCourseTree().RunningCourses).RunningCourse.id);

        // Deleting the last term makes the root the last term again.
        await _app.Commands.DeleteTerm(term.id);

        Assert.Equal([course.id], _app.Data.GetTerms(course).Select(c => c.id));
        Assert.True(_app.Data.IsLastTerm(course));
        Assert.Null(_app.Data.GetCourse(term.id));
    }
}
