using DrateTo.TeacherStudio.Models;
using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

public partial class CommandService
{
    /// <summary>
    /// Sets the status of the attendance; with attendanceId 0 that of the student (course
    /// membership) in the lesson, which gets an attendance when it has none.
    /// </summary>
    public Task UpdateAttendance(int courseMembershipId, int appointmentId, int attendanceId, AttendanceStatusEnum status)
        => Send(new V1.UpdateAttendance(courseMembershipId, appointmentId, attendanceId, status));

    public Task<GradingRecord> ChangeGradeRemark(int gradingRecordId, string remark)
        => Send<GradingRecord>(new V1.ChangeGradeRemark(gradingRecordId, remark));

    public Task DeleteGradingKey(int gradingKeyId) => Send(new V1.DeleteGradingKey(gradingKeyId));

    public Task<Checklist> AddChecklist(int courseId, string title, DateTime dueDate)
        => Send<Checklist>(new V1.AddChecklist(courseId, title, dueDate));

    /// <summary>
    /// A course or appointment id of -1 stands for none; each line of todos becomes an entry.
    /// </summary>
    public Task<Checklist> AddTodoList(int courseId, int appointmentId, string title, DateTime dueDate, string todos)
        => Send<Checklist>(new V1.AddTodoList(courseId, appointmentId, title, dueDate, todos));
}
