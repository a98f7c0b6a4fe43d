using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface ICourseMembershipDataService
{
    List<StudentCourseAggregate> GetAllStudents();
    void Invalidate();
}
