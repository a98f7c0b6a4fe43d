using DrateTo.Common;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The course list as the course pages show it, kept until Invalidate.
/// </summary>
public class CourseDataService(IDataService dataService) : ICourseDataService
{
    private CourseTreeAggregate _courseTree;

    /// <summary>
    /// Every course once, by its running (last) term; hidden courses too.
    /// </summary>
    public CourseTreeAggregate GetCourseTree()
    {
        return _courseTree ??= new CourseTreeAggregate
        {
            RunningCourses = dataService.GetCourses(false, true).Select(course => new CourseAggregate { RunningCourse = course }).ToList()
        };
    }

    /// <summary>
    /// An earlier term is named by the days of its first and last lesson.
    /// </summary>
    public string GetTermTitle(Course course)
    {
        dataService.GetPeriod(course, out var from, out var until);
        return string.Join(" - ", new[] { from, until }.Where(day => day.HasValue).Select(day => day!.Value.ToDayStringLong()));
    }

    public void Invalidate()
    {
        _courseTree = null;
    }
}
