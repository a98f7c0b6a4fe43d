/*
 * A stored command event that records, for one course membership in one appointment, whether
 * homework and materials were missing; CommandService.ChangeHomeworkMaterialMissing builds it from
 * its arguments and sends it.
 */
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces.V1;

// What a student lacked in a lesson, as a stored event.

public class ChangeHomeworkMaterialMissing(int courseMembershipId, int appointmentId, int attendanceId, bool homeworkMissing, bool materialsMissing) : CommandEvent
{
    public int CourseMembershipId { get; } = courseMembershipId;
    public int AppointmentId { get; } = appointmentId;
    public int AttendanceId { get; } = attendanceId;
    public bool HomeworkMissing { get; } = homeworkMissing;
    public bool MaterialsMissing { get; } = materialsMissing;
}
