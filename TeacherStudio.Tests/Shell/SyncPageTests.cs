/*
 * Tests the sync settings page model on an app data layer started per test. The first test fails a
 * licence activation against a local cloud server, then checks that switching auto sync on is
 * undone on the page and in the settings service. The second seeds sign-in values, logs out and
 * checks they are cleared.
 */
using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The cloud part of the sync page (Settings → Backup/Sync): auto sync is a TeacherStudio+ feature,
/// and signing out there shows the page signed out.
/// </summary>
[Collection("HOME")]
public class SyncPageTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task AutoSyncStaysOffWhileTheLicenceServerRefuses()
    {
        // Started before the app, so the outside address variable is already set when the app
        // starts; disposal restores it.
        await using var cloud = await LocalCloud.Start();
        await _app.Start();
        // The activation must fail, so the next switch-on is expected to be refused.
        Assert.False((await _app.Get<ITeacherStudioLicenseService>().ActivateMachine("A Teacher", "KEY")).IsSuccessful);
        var page = _app.Get<SettingsViewModel>().SyncSettings;

        page.IsAutoSyncActive = true;

        Assert.False(page.IsAutoSyncActive);
        Assert.False(_app.Get<ITeacherStudioSettingsService>().IsAutoSyncActive);
    }

    [Fact]
    public async Task SignOutShowsThePageSignedOut()
    {
        await _app.Start();
        var settings = _app.Get<ITeacherStudioSettingsService>();
        // What a OneDrive sign-in leaves behind.
        settings.RefreshToken = "refresh";
        settings.CloudUserName = "Test Teacher";
        var page = _app.Get<SettingsViewModel>().SyncSettings;
        Assert.Equal(string.Format(Resources.IsSignedIn, Resources.MicrosoftAccountShortDisplayName, "Test Teacher"), page.SignInStatus);

        await page.LogoutCommand.ExecuteAsync(null);

        // One tuple checks all four values at once; token and name are expected as "", not null.
        Assert.Equal((false, Resources.IsSignedOut, "", ""), (page.IsSignedIn, page.SignInStatus, settings.RefreshToken, settings.CloudUserName));
    }
}
