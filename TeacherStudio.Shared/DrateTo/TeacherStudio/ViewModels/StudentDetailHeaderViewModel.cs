using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The choice among the student's courses.
/// </summary>
public class StudentDetailHeaderViewModel : ObservableObject
{
    private readonly IRequestScopeFactory _requestScopeFactory;

    public StudentDetailHeaderViewModel(IRequestScopeFactory requestScopeFactory)
    {
        _requestScopeFactory = requestScopeFactory;
    }

    public void Init(StudentCourseAggregate studentCourse)
    {
        CourseSelection = _requestScopeFactory.CreateCourseSelection(studentCourse.Courses);
    }

    public CourseSelectionViewModel CourseSelection { get; private set; }

    /// <summary>
    /// Chooses the course when it is one of the student's.
    /// </summary>
    public void SelectCourse(Course course)
    {
        var selection = CourseSelection.Courses.FirstOrDefault(term => term.Course.id == course.id);
        if (selection != null)
        {
            CourseSelection.SelectedCourse = selection;
        }
    }
}
