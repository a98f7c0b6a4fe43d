namespace DrateTo.TeacherStudio.Models;

public class Student : Model
{
    public string firstName { get; set; }
    public string lastName { get; set; }

    /// <summary>
    /// The int value of Gender.
    /// </summary>
    public int gender { get; set; }

    /// <summary>
    /// The picture as base64 text.
    /// </summary>
    public string picture { get; set; }
    public string address { get; set; }

    /// <summary>
    /// The number the school gives the student, shown and sorted by; not the row id.
    /// </summary>
    public string studentId { get; set; }
    public string birthday { get; set; }
    public string remark { get; set; }
}
