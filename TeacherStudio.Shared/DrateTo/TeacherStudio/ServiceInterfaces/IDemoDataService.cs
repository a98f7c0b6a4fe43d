namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IDemoDataService
{
    Task CreateDemoData();
}
