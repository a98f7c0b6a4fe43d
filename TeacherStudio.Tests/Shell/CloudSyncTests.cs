/*
 * Runs uploads, downloads, sign-in and sign-out against a local cloud server that each test starts
 * and stops. SignedIn builds a separate app per device, picks the provider, sets a sync password
 * and completes the browser sign-in with the redirect the Device kept. The tests then work through
 * the sync service and the view models over that app, and use Cloud to reach the provider the
 * settings select.
 */
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using DrateTo.TeacherStudio.XamarinForms.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// Cloud sync through SyncService against stubs/CloudServer, started on a free port with the
/// outside addresses pointed at it. Sign-in goes through the browser leg: the launcher opens the
/// authorize address, and its redirect comes back to ContinueBrowserLogin as App's OpenUri
/// activation hands it over.
/// </summary>
[Collection("HOME")]
public class CloudSyncTests : IAsyncLifetime
{
    /// <summary>
    /// Set in InitializeAsync before each test and disposed after it, so every test gets a fresh
    /// server.
    /// </summary>
    LocalCloud _cloud;

    public async Task InitializeAsync() => _cloud = await LocalCloud.Start();

    public async Task DisposeAsync() => await _cloud.DisposeAsync();

    /// <summary>
    /// Which provider comes back follows the CloudProvider value in the settings, so it must be set
    /// first.
    /// </summary>
    static ICloudDriveService Cloud(DataLayerServices app) => (ICloudDriveService)app.Get<ISyncService>().GetSelectedCloudProvider();

    // A device of its own (home, database, settings) signed in to the provider.
    static async Task<DataLayerServices> SignedIn(CloudProvider provider)
    {
        var device = new Device();
        var app = await new DataLayerServices().Start(services => services.AddSingleton<ILauncherService>(device)
            .AddSingleton<IToastService>(device).AddSingleton<IWebAuthenticationService, WebAuthenticationService>());
        var settings = app.Get<ITeacherStudioSettingsService>();
        settings.CloudProvider = (int)provider;
        // Without a sync password the sync menu's commands stay disabled. It is stored encrypted,
        // with the settings Id passed to the encryption service.
        settings.SyncPassword = app.Get<IEncryptionService>().Encrypt(settings.Id, "geheim");

        // There is no refresh token yet, so the sign-in state loads as not signed in.
        Assert.False(await app.Get<ISyncService>().LoadSignInState(Cloud(app), OAuthLoginCause.Backup));
        // The redirect reaches ContinueBrowserLogin the way App's OpenUri activation would hand it
        // over.
        await app.Get<SyncSettingsViewModel>().ContinueBrowserLogin(device.Redirect);

        Assert.True(app.Get<ISyncState>().IsSignedIn);
        Assert.NotEmpty(settings.RefreshToken);
        return app;
    }

    /// <summary>
    /// Uploads a course, renames it locally and then downloads. Getting the uploaded title back
    /// shows that the download replaced the local data with the online copy.
    /// </summary>
    static async Task UploadChangeAndDownload(DataLayerServices app)
    {
        var sync = app.Get<ISyncService>();
        var course = await app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        Assert.True(await sync.Upload(Cloud(app), false));
        course.title = "Chemie";
        app.Data.UpdateObject(course);

        Assert.True(await sync.Download(Cloud(app), false, false));

        Assert.Equal("Physik", Assert.Single(app.Data.GetCourses(false, false)).title);
    }

    [Fact]
    public async Task OneDriveSignInUploadAndDownloadBringBackTheUploadedState()
    {
        using var app = await SignedIn(CloudProvider.Microsoft);
        Assert.Equal("Test Teacher (teacher@example.org)", app.Get<ITeacherStudioSettingsService>().CloudUserName);

        await UploadChangeAndDownload(app);

        // Exactly one sync file must land in the server's folder for this provider.
        Assert.Single(Directory.GetFiles(Path.Combine(_cloud.Folder, "onedrive", "TeacherStudio", "Sync"), "teacherstudio-sync-*.tssync"));
    }

    [Fact]
    public async Task TheAutoSyncSetupStopsLoadingWhenTheCloudCannotBeReached()
    {
        using var app = await SignedIn(CloudProvider.Microsoft);
        // With the server stopped before the dialog exists, every cloud call made while loading
        // the databases fails.
        await _cloud.Server.StopAsync();

        var setup = app.Get<IRequestScopeFactory>().CreateSetupAutoSync(Cloud(app));

        // Polls at most 100 times, 50 ms apart, for about 5 seconds. The finally block in
        // LoadDatabases clears IsRunning even when the cloud call throws.
        for (var i = 0; i < 100 && setup.IsRunning; i++)
        {
            await Task.Delay(50);
        }
        Assert.False(setup.IsRunning);
    }

    [Fact]
    public async Task GoogleDriveSignInUploadAndDownloadBringBackTheUploadedState()
    {
        using var app = await SignedIn(CloudProvider.NewGoogle);

        await UploadChangeAndDownload(app);

        Assert.Single(Directory.GetFiles(Path.Combine(_cloud.Folder, "googledrive", "appDataFolder"), "teacherstudio-sync-*.tssync"));
    }

    [Fact]
    public async Task NewerOnlineCopyFromAnotherDeviceIsFound()
    {
        // The other device has its own home and database. Disposing it restores HOME before the
        // second device starts.
        using (var other = await SignedIn(CloudProvider.Microsoft))
        {
            Assert.True(await other.Get<ISyncService>().Upload(Cloud(other), false));
        }
        using var app = await SignedIn(CloudProvider.Microsoft);
        app.Get<ITeacherStudioSettingsService>().CheckForNewerOnlineBackup = true;

        // Toasts keep only titles, so a single caption shows that the newer online copy was found
        // once.
        await app.Get<ISyncService>().CheckForNewerOnlineBackup();

        Assert.Equal([Resources.SyncNewerFilesOnlineCaption], ((Device)app.Get<IToastService>()).Toasts);
    }

    [Fact]
    public async Task TheShellsSyncMenuNeedsTheSyncPassword()
    {
        using var app = await SignedIn(CloudProvider.Microsoft);
        var menu = app.Get<ShellSyncSettingsViewModel>();
        Assert.True(menu.UploadCommand.CanExecute(null) && menu.DownloadCommand.CanExecute(null));

        // Clearing the password through the sync settings must disable both commands, and the ||
        // fails the check if either one stays enabled.
        app.Get<SyncSettingsViewModel>().SyncPassword = "";

        Assert.False(menu.UploadCommand.CanExecute(null) || menu.DownloadCommand.CanExecute(null));
    }

    [Fact]
    public async Task SignOutDropsTheTokens()
    {
        using var app = await SignedIn(CloudProvider.NewGoogle);
        var settings = app.Get<ITeacherStudioSettingsService>();
        var refreshToken = settings.RefreshToken;

        await app.Get<ISyncService>().SignOut(Cloud(app));

        // Signing out leaves empty strings, not null, in the refresh token and the user name.
        Assert.Equal((false, "", ""), (app.Get<ISyncState>().IsSignedIn, settings.RefreshToken, settings.CloudUserName));
        // The server ended the sign-in: its refresh token no longer gets an access token.
        Assert.False((await app.Get<TokenHelper>().RefreshAccessToken((IOAuthService)Cloud(app), OAuthLoginCause.Backup, refreshToken)).Item1);
    }

    /// <summary>
    /// The browser (it opens the authorize address and keeps where the sign-in sends it back) and
    /// the toasts of a device.
    /// </summary>
    class Device : ILauncherService, IToastService
    {
        public Uri Redirect { get; private set; }
        public List<string> Toasts { get; } = [];

        public async Task<bool> LaunchUriAsync(Uri uri)
        {
            // LocalCloud.SignIn completes the sign-in at the authorize address and returns where
            // the server redirects, which SignedIn passes on.
            Redirect = await LocalCloud.SignIn(uri);
            return true;
        }

        public Task<bool> LaunchFileAsync(IStorageFileWrapper file) => Task.FromResult(false);
        /// <summary>
        /// Only the title is recorded, since the tests compare toast captions.
        /// </summary>
        public void Show(string title, string message = "", ToastDuration duration = ToastDuration.Short, Action onClick = null) => Toasts.Add(title);
    }
}
