namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A student's attendance counts in one course, and how often each remark status was given.
/// </summary>
public class StudentAttendanceSumAggregate
{
    public Student Student { get; set; }
    public Course Course { get; set; }
    public int MissingCount { get; set; }
    public int LateCount { get; set; }
    public int LateExcusedCount { get; set; }
    public int NoHomeworkCount { get; set; }
    public int MissingWithExcuseCount { get; set; }
    public int MissingNoExcuseCount { get; set; }
    public int NoMaterialCount { get; set; }
    public List<StudentRemarkStatusAggregate> RemarksStatuus { get; set; } = [];
}

public class StudentRemarkStatusAggregate
{
    public RemarkStatus RemarkStatus { get; set; }
    public bool HasIcon { get; set; }
    public string Icon { get; set; }
    public int Sum { get; set; }
}

/// <summary>
/// An icon a remark status can have: its key (RemarkStatus.icon) and its glyph.
/// </summary>
public class RemarkStatusIcon
{
    public string Id { get; set; }
    public string Icon { get; set; }
}
