namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IAttendancesDataService
{
    void Invalidate();
}
