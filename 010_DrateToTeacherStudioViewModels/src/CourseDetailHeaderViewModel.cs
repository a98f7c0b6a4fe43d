using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Title, term and colour of the course shown in the course detail.
/// </summary>
public class CourseDetailHeaderViewModel : ObservableObject
{
    private readonly ICourseDataService _courseDataService;
    private Course _course;

    public CourseDetailHeaderViewModel(ICourseDataService courseDataService)
    {
        _courseDataService = courseDataService;
    }

    public void Init(Course course)
    {
        _course = course;
    }

    public string Title => _course.title;

    public string Term => _courseDataService.GetTermTitle(_course);

    public string Color => _course.courseColor;

    /// <summary>
    /// Re-reads every value after the course changed.
    /// </summary>
    public void Update() => OnPropertyChanged(string.Empty);
}
