using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The grading trees of the courses as the course pages show them, kept until Invalidate.
/// </summary>
public class GradingDataService(IDataService dataService) : IGradingDataService
{
    private readonly Dictionary<int, CourseGradingTreeAggregate> _courseGradingTrees = [];

    public CourseGradingTreeAggregate GetCourseGradingTree(Course course)
    {
        if (!_courseGradingTrees.TryGetValue(course.id, out var courseGradingTree))
        {
            courseGradingTree = new CourseGradingTreeAggregate { Course = course, GradingCriterias = dataService.GetGradingCriterias(course) };
            _courseGradingTrees[course.id] = courseGradingTree;
        }
        return courseGradingTree;
    }

    public void Invalidate()
    {
        _courseGradingTrees.Clear();
    }
}
