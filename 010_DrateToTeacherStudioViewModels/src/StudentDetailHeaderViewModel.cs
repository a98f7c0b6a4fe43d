using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Name of the student and the choice among the student's courses.
/// </summary>
public class StudentDetailHeaderViewModel : ObservableObject
{
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly ITeacherStudioSettingsService _settingsService;
    private StudentCourseAggregate _studentCourse;

    public StudentDetailHeaderViewModel(IRequestScopeFactory requestScopeFactory, ITeacherStudioSettingsService settingsService)
    {
        _requestScopeFactory = requestScopeFactory;
        _settingsService = settingsService;
    }

    public void Init(StudentCourseAggregate studentCourse)
    {
        _studentCourse = studentCourse;
        CourseSelection = _requestScopeFactory.CreateCourseSelection(studentCourse.Courses);
    }

    public string DisplayName => _studentCourse.Student.GetDisplayName(_settingsService);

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
