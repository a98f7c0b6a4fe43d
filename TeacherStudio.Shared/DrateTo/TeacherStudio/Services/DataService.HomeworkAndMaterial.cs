using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The handler of the homework and material event of a lesson.
/// </summary>
public partial class DataService : IDataService
{
    /// <summary>
    /// Only ChangeHomeworkMaterialMissing is handled here; any other event passes through with no
    /// change.
    /// </summary>
    private void ApplyLessonAttendanceEvent(Event @event)
    {
        if (IsEvent<V1.ChangeHomeworkMaterialMissing>(@event, out var missing))
            ChangeHomeworkMaterialMissing(missing.CourseMembershipId, missing.AppointmentId, missing.AttendanceId, missing.HomeworkMissing, missing.MaterialsMissing);
    }

    private void ChangeHomeworkMaterialMissing(int courseMembershipId, int appointmentId, int attendanceId, bool homeworkMissing, bool materialsMissing)
    {
        // Both flags are overwritten together on every event, so one event cannot change one flag
        // and keep the other.
        ChangeAttendance(courseMembershipId, appointmentId, attendanceId, attendance =>
        {
            attendance.homeworkMissing = homeworkMissing;
            attendance.materialsMissing = materialsMissing;
        });
    }
}
