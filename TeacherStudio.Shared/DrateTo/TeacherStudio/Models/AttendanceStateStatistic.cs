namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Per-membership totals for one attendance status: how many entries and the summed late minutes
/// and missing homework and materials.
/// </summary>
public class AttendanceStateStatistic
{
    public int coursemembershipFK { get; set; }
    public string attendancestatusFK { get; set; }
    public int amount { get; set; }
    public int minutesLateSum { get; set; }
    public int homeworkMissingSum { get; set; }
    public int materialsMissingSum { get; set; }
}
