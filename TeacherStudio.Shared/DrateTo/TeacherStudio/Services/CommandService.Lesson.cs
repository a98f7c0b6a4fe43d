using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

public partial class CommandService
{
    /// <summary>
    /// An attendance id of 0 stands for none yet; the student's attendance is then made.
    /// </summary>
    public Task ChangeHomeworkMaterialMissing(int courseMembershipId, int appointmentId, int attendanceId, bool homeworkMissing, bool materialsMissing)
        => Send(new V1.ChangeHomeworkMaterialMissing(courseMembershipId, appointmentId, attendanceId, homeworkMissing, materialsMissing));
}
