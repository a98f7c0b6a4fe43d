using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The attendance sums of a student in one course (StudentDetailAttendanceSumsView), from
/// AttendancesDataService.GetStudentAttendanceSumAggregate.
/// </summary>
public class StudentDetailAttendanceSumsViewModel
{
    private StudentAttendanceSumAggregate _sums = new();

    /// <summary>
    /// Nothing raises change notifications, so Init must run before the view binds. Until then,
    /// RemarkStatusSums is empty.
    /// </summary>
    public void Init(StudentAttendanceSumAggregate sums)
    {
        _sums = sums;
        RemarkStatusSums = sums.RemarksStatuus.Select(remarkStatus => new StudentDetailAttendanceRemarkStatusSumViewModel(remarkStatus)).ToList();
    }

    public int MissingNoExcuseCount => _sums.MissingNoExcuseCount;
    public int MissingWithExcuseCount => _sums.MissingWithExcuseCount;
    public int LateCount => _sums.LateCount;
    public int LateExcusedCount => _sums.LateExcusedCount;
    public int NoHomeworkCount => _sums.NoHomeworkCount;
    public int NoMaterialCount => _sums.NoMaterialCount;

    public List<StudentDetailAttendanceRemarkStatusSumViewModel> RemarkStatusSums { get; private set; } = new();
}
