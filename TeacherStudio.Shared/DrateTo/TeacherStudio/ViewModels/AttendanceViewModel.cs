using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One attendance record read as flags, as the print and the Excel export list it.
/// </summary>
public class AttendanceViewModel : ObservableObject
{
    private Attendance _attendance;

    public void Init(Attendance attendance)
    {
        _attendance = attendance;
    }

    public Attendance Attendance => _attendance;

    /// <summary>
    /// Each flag tests a single status, so at most one of the four is true; homework and material
    /// are separate and may combine.
    /// </summary>
    private AttendanceStatusEnum Status => _attendance.attendancestatusFK.GetAttendanceStatus();

    public bool IsMissingWithoutExcuse => Status == AttendanceStatusEnum.Missing;

    public bool IsExcused => Status == AttendanceStatusEnum.Excused;

    public bool IsLate => Status == AttendanceStatusEnum.Late;

    public bool IsLateExcused => Status == AttendanceStatusEnum.ExcusedLate;

    public bool IsHomeworkMissing => _attendance.homeworkMissing;

    public bool IsMaterialMissing => _attendance.materialsMissing;

    public string Remarks => _attendance.remark;
}
