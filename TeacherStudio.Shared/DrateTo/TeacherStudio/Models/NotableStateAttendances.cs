namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Identifies one attendance with a notable state together with its course and appointment.
/// </summary>
public class NotableStateAttendances
{
    public int courseId { get; set; }
    public int appointmentId { get; set; }
    public int attendanceId { get; set; }
}
