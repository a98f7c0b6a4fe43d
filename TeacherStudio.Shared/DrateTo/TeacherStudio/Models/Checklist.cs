namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A todo or preparation list, bound to a course and optionally to one appointment.
/// </summary>
public class Checklist : Model
{
    public int? courseFK { get; set; }
    public int? appointmentFK { get; set; }
    public string title { get; set; }
    public DateTime? dueDate { get; set; }
}
