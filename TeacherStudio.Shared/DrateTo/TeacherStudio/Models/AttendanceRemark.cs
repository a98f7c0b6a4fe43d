namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A remark status given to one attendance.
/// </summary>
public class AttendanceRemark : Model
{
    public int attendanceFK { get; set; }
    public int remarkStatusFK { get; set; }
}
