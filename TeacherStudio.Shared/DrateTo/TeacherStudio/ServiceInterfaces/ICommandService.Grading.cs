using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface ICommandService
{
    /// <summary>
    /// Takes the membership, the appointment and the attendance id together to identify one
    /// student's attendance in one lesson.
    /// </summary>
    Task UpdateAttendance(int courseMembershipId, int appointmentId, int attendanceId, AttendanceStatusEnum status);
    Task<GradingRecord> ChangeGradeRemark(int gradingRecordId, string remark);
    Task DeleteGradingKey(int gradingKeyId);
    Task<Checklist> AddChecklist(int courseId, string title, DateTime dueDate);
    Task<Checklist> AddTodoList(int courseId, int appointmentId, string title, DateTime dueDate, string todos);
}
