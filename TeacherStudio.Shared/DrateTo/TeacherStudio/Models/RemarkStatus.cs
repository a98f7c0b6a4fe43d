using SQLite;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A remark the teacher can give in a lesson, shown as an icon when it has one, else as its title.
/// </summary>
public class RemarkStatus : Model
{
    public string title { get; set; }

    /// <summary>
    /// Icon key such as "star"; empty for a text-only remark.
    /// </summary>
    public string icon { get; set; }
    public bool showInAttendance { get; set; }

    [Ignore]
    public bool HasIcon => !string.IsNullOrEmpty(icon);
}
