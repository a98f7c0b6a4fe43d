using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface ISyncService
{
    List<ICloudProvider> GetCloudProviders();
    ICloudProvider GetSelectedCloudProvider();
    Task Login(ICloudDriveService cloudService, OAuthLoginCause cause);
    /// <summary>
    /// cause may be left out, and then defaults to OAuthLoginCause.None.
    /// </summary>
    Task<bool> LoadSignInState(ICloudDriveService cloudService, OAuthLoginCause cause = OAuthLoginCause.None);
    Task<bool> Upload(ICloudDriveService cloudService, bool showProgressDialog);
    Task<bool> Download(ICloudDriveService cloudService, bool showProgressDialog, bool userConfirmation);
    Task CheckForNewerOnlineBackup();
    Task SignOut(ICloudDriveService cloudService);
}
