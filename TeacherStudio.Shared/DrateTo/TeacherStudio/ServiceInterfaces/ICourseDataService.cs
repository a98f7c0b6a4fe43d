using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface ICourseDataService
{
    CourseTreeAggregate GetCourseTree();
    string GetTermTitle(Course course);
    void Invalidate();
}
