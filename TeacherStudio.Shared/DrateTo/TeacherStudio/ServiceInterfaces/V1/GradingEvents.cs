using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces.V1;

// The attendance, grading and checklist commands as stored events.

public class UpdateAttendance(int courseMembershipId, int appointmentId, int attendanceId, AttendanceStatusEnum status) : CommandEvent
{
    public int CourseMembershipId { get; } = courseMembershipId;
    public int AppointmentId { get; } = appointmentId;
    public int AttendanceId { get; } = attendanceId;
    public AttendanceStatusEnum Status { get; } = status;
}

public class ChangeGradeRemark(int gradingRecordId, string remark) : CommandEvent
{
    public int GradingRecordId { get; } = gradingRecordId;
    public string Remark { get; } = remark;
}

public class DeleteGradingKey(int gradingKeyId) : CommandEvent
{
    public int GradingKeyId { get; } = gradingKeyId;
}

public class AddChecklist(int courseId, string title, DateTime dueDate) : CommandEvent
{
    public int CourseId { get; } = courseId;
    public string Title { get; } = title;
    public DateTime DueDate { get; } = dueDate;
}

public class AddTodoList(int courseId, int appointmentId, string title, DateTime dueDate, string todos) : CommandEvent
{
    public int CourseId { get; } = courseId;
    public int AppointmentId { get; } = appointmentId;
    public string Title { get; } = title;
    public DateTime DueDate { get; } = dueDate;
    public string Todos { get; } = todos;
}
