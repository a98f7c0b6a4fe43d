using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A choice of one course out of the given ones; the first is chosen at the start.
/// </summary>
public class CourseSelectionViewModel : ObservableObject
{
    private readonly IRequestScopeFactory _requestScopeFactory;
    private CourseTermViewModel? _selectedCourse;

    public CourseSelectionViewModel(IRequestScopeFactory requestScopeFactory)
    {
        _requestScopeFactory = requestScopeFactory;
    }

    public void Init(IList<Course> courses)
    {
        Courses = courses.Select(course => _requestScopeFactory.CreateCourseTerm(course)).ToList();
        _selectedCourse = Courses.FirstOrDefault();
    }

    public List<CourseTermViewModel> Courses { get; private set; } = new();

    public CourseTermViewModel? SelectedCourse
    {
        get => _selectedCourse;
        set => SetProperty(ref _selectedCourse, value);
    }
}
