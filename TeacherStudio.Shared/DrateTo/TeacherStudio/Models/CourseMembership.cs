namespace DrateTo.TeacherStudio.Models;

public class CourseMembership : Model
{
    /// <summary>
    /// Links one student to one course; the remark belongs to this membership, not to the student.
    /// </summary>
    public int courseFK { get; set; }
    public int studentFK { get; set; }
    public string remark { get; set; }
}
