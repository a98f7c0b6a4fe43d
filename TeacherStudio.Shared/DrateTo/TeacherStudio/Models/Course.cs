namespace DrateTo.TeacherStudio.Models;

public class Course : Model
{
    public string title { get; set; }

    /// <summary>
    /// "#aarrggbb".
    /// </summary>
    public string courseColor { get; set; }

    /// <summary>
    /// The code the teacher gives the course; not the row id.
    /// </summary>
    public string courseId { get; set; }
    public bool isHidden { get; set; }
}
