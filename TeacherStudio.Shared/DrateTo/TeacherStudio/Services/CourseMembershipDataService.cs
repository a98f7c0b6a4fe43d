using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The students with their courses as the student pages show them, kept until Invalidate.
/// </summary>
public class CourseMembershipDataService(IDataService dataService) : ICourseMembershipDataService
{
    private List<StudentCourseAggregate> _students;

    /// <summary>
    /// Every student with the running terms the student is a member of.
    /// </summary>
    public List<StudentCourseAggregate> GetAllStudents()
    {
        return _students ??= dataService.GetStudents(string.Empty)
            .Select(student => new StudentCourseAggregate { Student = student, Courses = dataService.GetCourses(student, false).ToList() })
            .ToList();
    }

    public void Invalidate()
    {
        _students = null;
    }
}
