namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A student with the courses the student is a member of.
/// </summary>
public class StudentCourseAggregate
{
    public Student Student { get; set; }
    public List<Course> Courses { get; set; } = [];

    public bool IsMember(Course course) => Courses.Any(course_ => course_.id == course.id);

    /// <summary>
    /// A student is active while a member of a course that is not hidden.
    /// </summary>
    public bool IsActive() => Courses.Any(course => !course.isHidden);
}
