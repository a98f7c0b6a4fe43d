namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface ICommandService
{
    Task ChangeHomeworkMaterialMissing(int courseMembershipId, int appointmentId, int attendanceId, bool homeworkMissing, bool materialsMissing);
}
