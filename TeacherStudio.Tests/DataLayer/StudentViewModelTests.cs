using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ViewModels;
using Xunit;

namespace TeacherStudio.Tests;

[Collection("HOME")]
public class StudentViewModelTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task StudentIsAddedRenamedAndCourseEdited()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff2196f3", GradingSystemEnum.Germany1To6);

        var addStudent = new AddStudentToCourseViewModel(_app.Data, _app.Commands, null);
        addStudent.Init(course);
        addStudent.FirstName = "Anna";
        // Saving needs both names; a first name alone leaves the button disabled.
        Assert.False(addStudent.PrimaryButtonCommand.CanExecute(null));
        addStudent.LastName = "Meyer";
        Assert.True(addStudent.PrimaryButtonCommand.CanExecute(null));
        await addStudent.SaveChanges();
        Assert.Equal(addStudent.NewStudent.id, Assert.Single(_app.Data.GetStudents(course)).id);

        var rename = new EditStudentNameViewModel(_app.Commands);
        rename.Init(addStudent.NewStudent);
        rename.FirstName = "Hanna";
        await rename.SaveChanges();
        // The rename only set the first name, so the last name stays "Meyer".
        Assert.Equal(("Hanna", "Meyer"), (_app.Data.GetStudent(addStudent.NewStudent.id).firstName, addStudent.NewStudent.lastName));

        var editCourse = new EditCourseViewModel(_app.Commands);
        editCourse.Init(course);
        editCourse.Title = "Mathe 8b";
        editCourse.Id = "M8";
        await editCourse.ExecuteSaveCommand();
        var read = _app.Data.GetCourse(course.id);
        // Fields the dialog did not touch keep their values, so the colour is still the one given
        // at creation.
        Assert.Equal(("Mathe 8b", "M8", "#ff2196f3"), (read.title, read.courseId, read.courseColor));
    }
}
