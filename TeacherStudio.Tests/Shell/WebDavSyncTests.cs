using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// Sync over WebDAV against the apache2 server .ci/run starts on 127.0.0.1:4918 (user teacher,
/// password geheim): the login dialog refuses a wrong password, then upload and download.
/// </summary>
[Collection("HOME")]
public class WebDavSyncTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task WrongPasswordIsRefusedThenUploadedDataComesBack()
    {
        await _app.Start();
        var settings = _app.Get<ITeacherStudioSettingsService>();
        // The sync password is stored encrypted with the settings' Id.
        settings.SyncPassword = _app.Get<IEncryptionService>().Encrypt(settings.Id, "geheim");
        settings.CloudProvider = (int)CloudProvider.WebDav;
        var sync = _app.Get<ISyncService>();
        var webDav = (ICloudDriveService)sync.GetSelectedCloudProvider();
        // The lambda captures this variable. Changing it later changes what every following login
        // dialog enters.
        var password = "falsch";
        ((ShellStandIns)_app.Get<IContentDialogService>()).Answer = model =>
        {
            // Any other dialog is declined.
            if (model is not WebDavLoginViewModel login)
            {
                return false;
            }
            (login.ServerUrl, login.Username, login.Password) = ("http://127.0.0.1:4918", "teacher", password);
            return true;
        };

        // With the wrong password the sign-in fails and reports the login failure with the
        // wrong-password message.
        Assert.False(await sync.LoadSignInState(webDav, OAuthLoginCause.None));
        Assert.Contains(Resources.SyncLoginFailed + ": " + Resources.WrongPasswordMessage, ((MacStandIns)_app.Get<IMessageBoxService>()).Messages);

        password = "geheim";
        await _app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        Assert.True(await sync.Upload(webDav, true));
        await _app.Commands.AddCourse("Chemie", "#ff388e3c", GradingSystemEnum.Germany1To6);
        // Chemie is only local. The download replaces the local data with what was uploaded, so
        // only Physik remains.
        Assert.True(await sync.Download(webDav, true, false));

        Assert.Equal(["Physik"], _app.Data.GetCourses(false, false).Select(course => course.title));
    }

    [Fact]
    public async Task AFailedUploadKeepsTheLocalData()
    {
        await _app.Start();
        var settings = _app.Get<ITeacherStudioSettingsService>();
        settings.SyncPassword = _app.Get<IEncryptionService>().Encrypt(settings.Id, "geheim");
        settings.CloudProvider = (int)CloudProvider.WebDav;
        // With this set, a successful upload would delete the local data. The test checks that a
        // failed upload does not.
        settings.DeleteLocalDataAfterUpload = true;
        var sync = _app.Get<ISyncService>();
        var webDav = (ICloudDriveService)sync.GetSelectedCloudProvider();
        // The server accepts the login for a folder it doesn't hold, and refuses every upload into it.
        ((ShellStandIns)_app.Get<IContentDialogService>()).Answer = model =>
        {
            if (model is not WebDavLoginViewModel login)
            {
                return false;
            }
            (login.ServerUrl, login.Username, login.Password) = ("http://127.0.0.1:4918/fehlt/", "teacher", "geheim");
            return true;
        };
        Assert.True(await sync.LoadSignInState(webDav, OAuthLoginCause.None));

        await _app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        Assert.False(await sync.Upload(webDav, true));

        Assert.Equal(["Physik"], _app.Data.GetCourses(false, false).Select(course => course.title));
    }
}
