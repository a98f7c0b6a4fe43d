using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// How often a student got one remark status; shown by its icon glyph, or by name without one.
/// </summary>
public class StudentDetailAttendanceRemarkStatusSumViewModel(StudentRemarkStatusAggregate remarkStatusSum)
{
    public string Name => remarkStatusSum.RemarkStatus.title;
    public string Icon => remarkStatusSum.Icon;
    public bool HasIcon => remarkStatusSum.HasIcon;
    public int Count => remarkStatusSum.Sum;
}
