using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

public partial class CourseAppointmentAttendancesViewModel
{
    /// <summary>
    /// Writes the remark on the student's attendance, which is made (present) if there is none yet.
    /// </summary>
    public void ChangeRemark(LessonDetailStudentRowViewModel row, string remark)
    {
        var attendance = _dataService.GetAttendance(_course, row.Lesson.Student, _appointment, true) ?? new Attendance
        {
            coursemembershipFK = _dataService.GetCourseMembership(_course, row.Lesson.Student).id,
            appointmentFK = _appointment.id,
            attendancestatusFK = AttendanceStatusEnum.Present.GetDBId()
        };
        attendance.remark = remark;
        if (attendance.IsNew)
            _dataService.InsertObject(attendance);
        else
            _dataService.UpdateObject(attendance);
        row.Lesson.Attendance = attendance;
    }
}
