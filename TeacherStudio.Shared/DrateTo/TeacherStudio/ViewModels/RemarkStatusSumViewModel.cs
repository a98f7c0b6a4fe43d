using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// How often a student got one remark status in a course, out of the student's lessons there.
/// </summary>
public class RemarkStatusSumViewModel(RemarkStatus remarkStatus, string sumWithPercentString)
{
    public string Icon => remarkStatus.icon;

    public bool HasIcon => remarkStatus.HasIcon;

    /// <summary>
    /// "3 (25%)"; only the sum without lessons.
    /// </summary>
    public string SumWithPercentString => sumWithPercentString;
}
