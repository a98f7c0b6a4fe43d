namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface ISyncState
{
    Task ImportCanceledByLicenseState();
}
