namespace DrateTo.TeacherStudio.Models;

public class GradingRecord : Model
{
    public int gradingcriteriaFK { get; set; }
    public int coursemembershipFK { get; set; }
    public int studentFk { get; set; }
    /// <summary>
    /// Nullable: a record can hang on a course membership without a lesson's attendance, and
    /// GetGradingRecord finds it either way.
    /// </summary>
    public int? attendanceFK { get; set; }
    public DateTime date { get; set; }
    public int? grade { get; set; }
    public string remark { get; set; }
}
