using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The handlers of the attendance, grading and checklist events.
/// </summary>
public partial class DataService : IDataService
{
    /// <summary>
    /// Returns false only when the event is none of these five; a deleted grading key still counts
    /// as handled and leaves result null.
    /// </summary>
    private bool ApplyGradingEvent(Event @event, out object result)
    {
        result = null;
        if (IsEvent<V1.UpdateAttendance>(@event, out var attendance))
            result = UpdateAttendance(attendance.CourseMembershipId, attendance.AppointmentId, attendance.AttendanceId, attendance.Status);
        else if (IsEvent<V1.ChangeGradeRemark>(@event, out var gradeRemark))
            result = ChangeGradeRemark(gradeRemark.GradingRecordId, gradeRemark.Remark);
        else if (IsEvent<V1.DeleteGradingKey>(@event, out var gradingKey))
            DeleteGradingKey(gradingKey.GradingKeyId);
        else if (IsEvent<V1.AddChecklist>(@event, out var checklist))
            result = AddChecklist(checklist.CourseId, checklist.Title, checklist.DueDate);
        else if (IsEvent<V1.AddTodoList>(@event, out var todoList))
            result = AddTodoList(todoList.CourseId, todoList.AppointmentId, todoList.Title, todoList.DueDate, todoList.Todos);
        else
            return false;
        return true;
    }

    private Attendance UpdateAttendance(int courseMembershipId, int appointmentId, int attendanceId, AttendanceStatusEnum status)
        => ChangeAttendance(courseMembershipId, appointmentId, attendanceId, attendance => attendance.attendancestatusFK = status.GetDBId());

    /// <summary>
    /// With attendanceId 0 the student's attendance in the lesson, stored when it is new.
    /// </summary>
    private Attendance ChangeAttendance(int courseMembershipId, int appointmentId, int attendanceId, Action<Attendance> change)
    {
        var attendance = attendanceId != 0
            ? _connection.Get<Attendance>(attendanceId)
            : GetAttendance(_connection.Get<CourseMembership>(courseMembershipId), _connection.Get<Appointment>(appointmentId));
        // The change runs before the insert, so a new attendance is stored with the status already
        // set.
        change(attendance);
        if (attendance.IsNew)
        {
            InsertObject(attendance);
        }
        else
        {
            UpdateObject(attendance);
        }
        return attendance;
    }

    private GradingRecord ChangeGradeRemark(int gradingRecordId, string remark)
    {
        var gradingRecord = _connection.Get<GradingRecord>(gradingRecordId);
        gradingRecord.remark = remark;
        UpdateObject(gradingRecord);
        return gradingRecord;
    }

    /// <summary>
    /// The grades that use the key go with it, and their records with them.
    /// </summary>
    private void DeleteGradingKey(int gradingKeyId)
    {
        var gradingKey = _connection.Get<GradingKey>(gradingKeyId);
        foreach (var gradingCriteria in GetGradingCriterias(gradingKey))
        {
            DeleteObject(gradingCriteria);
        }
        DeleteObject(gradingKey);
    }

    private Checklist AddChecklist(int courseId, string title, DateTime dueDate)
    {
        var checklist = new Checklist { courseFK = courseId, title = title, dueDate = dueDate };
        InsertObject(checklist);
        return checklist;
    }

    private Checklist AddTodoList(int courseId, int appointmentId, string title, DateTime dueDate, string todos)
    {
        // -1 stands for no course or no appointment and is stored as null.
        var checklist = new Checklist
        {
            courseFK = courseId == -1 ? null : courseId,
            appointmentFK = appointmentId == -1 ? null : appointmentId,
            title = title,
            dueDate = dueDate
        };
        // The checklist is inserted first because its entries need the id the insert gives it.
        InsertObject(checklist);
        foreach (var todo in todos.Split(["\r\n", "\n", "\r"], StringSplitOptions.RemoveEmptyEntries))
        {
            InsertObject(new ChecklistEntry { checklistFK = checklist.id, remark = todo });
        }
        return checklist;
    }
}
