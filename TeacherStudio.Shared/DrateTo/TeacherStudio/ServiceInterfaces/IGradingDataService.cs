using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IGradingDataService
{
    CourseGradingTreeAggregate GetCourseGradingTree(Course course);
    void Invalidate();
}
