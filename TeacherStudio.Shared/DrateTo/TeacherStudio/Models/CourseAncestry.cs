namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Links a term (courseId) to the term it continues (parentId).
/// </summary>
public class CourseAncestry : Model
{
    public int courseId { get; set; }
    public int parentId { get; set; }
}
