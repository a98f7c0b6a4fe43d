using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.CrossPlatform.Services;

/// <summary>
/// The older Google choice (CloudProvider.Google): the same drive as NewGoogleDriveService under
/// the Google provider's number and name.
/// </summary>
public class GoogleDriveService(IStorageService storageService, IWebAuthenticationService webAuthenticationService, IPlatformService platformService)
    : NewGoogleDriveService(storageService, webAuthenticationService, platformService), IGoogleDriveService
{
    public override CloudProvider CloudProvider => CloudProvider.Google;
    public override string DisplayName => Resources.GoogleAccount;
}

/// <summary>
/// The older Google calendar choice (CloudProvider.Google): the same calendar as
/// NewGoogleCalendarService under the Google provider's number and name.
/// </summary>
public class GoogleCalendarService(IWebAuthenticationService webAuthenticationService, ICachingService cachingService, IPlatformService platformService)
    : NewGoogleCalendarService(webAuthenticationService, cachingService, platformService), IGoogleCalendarService
{
    public override CloudProvider CloudProvider => CloudProvider.Google;
    public override string DisplayName => Resources.GoogleAccount;
}

/// <summary>
/// Field names of the Drive v3 file resources.
/// </summary>
public static class GoogleDriveStrings
{
    public const string files = "files";
    public const string id = "id";
    public const string modifiedTime = "modifiedTime";
    public const string name = "name";
    public const string parents = "parents";
}
