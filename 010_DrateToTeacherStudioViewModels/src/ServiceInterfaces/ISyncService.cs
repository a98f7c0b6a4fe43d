using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface ISyncService
{
    ICloudProvider GetSelectedCloudProvider();
    Task<bool> LoadSignInState(ICloudDriveService cloudService, OAuthLoginCause cause = OAuthLoginCause.None);
    Task<bool> Upload(ICloudDriveService cloudService, bool showProgressDialog);
    Task<bool> Download(ICloudDriveService cloudService, bool showProgressDialog, bool userConfirmation);
    Task CheckForNewerOnlineBackup();
    Task SignOut(ICloudDriveService cloudService);
}
