namespace DrateTo.TeacherStudio.Models;

public class Attendance : Model
{
    public int appointmentFK { get; set; }
    public int coursemembershipFK { get; set; }

    /// <summary>
    /// The AttendanceStatusEnum as stored text, read with GetAttendanceStatus().
    /// </summary>
    public string attendancestatusFK { get; set; }
    public string remark { get; set; }
    public bool homeworkMissing { get; set; }
    public bool materialsMissing { get; set; }
}
