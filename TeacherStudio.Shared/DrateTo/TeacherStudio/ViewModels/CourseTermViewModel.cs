using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One course term to choose, shown as course title and term.
/// </summary>
public class CourseTermViewModel
{
    private readonly ICourseDataService _courseDataService;
    private Course _course;

    public CourseTermViewModel(ICourseDataService courseDataService)
    {
        _courseDataService = courseDataService;
    }

    public void Init(Course course)
    {
        _course = course;
    }

    public Course Course => _course;

    public string Title
    {
        get
        {
            // A term without lessons has no period to show.
            var term = _courseDataService.GetTermTitle(_course);
            return string.IsNullOrEmpty(term) ? _course.title : _course.title + " - " + term;
        }
    }
}
