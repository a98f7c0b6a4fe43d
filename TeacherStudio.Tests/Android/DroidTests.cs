using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Droid;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.Services;
using DrateTo.TeacherStudio.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Android;
using TeacherStudio.Avalonia.Services;
using TeacherStudio.Services;
using TeacherStudio.Views;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The Android program's services as DroidIoC joins them (XFIoC, the Android ones, IoC's own) over
/// the stand-ins of stubs/Android, each test on a fresh HOME; Start is a start of the app.
/// </summary>
[Collection("HOME")]
public class DroidTests : IDisposable
{
    /// <summary>
    /// IoC keeps its collection and provider in private static fields, which these reflect on so
    /// they can be swapped.
    /// </summary>
    static readonly FieldInfo Services = typeof(IoC).GetField("_services", BindingFlags.NonPublic | BindingFlags.Static);
    static readonly FieldInfo Provider = typeof(IoC).GetField("_serviceProvider", BindingFlags.NonPublic | BindingFlags.Static);
    static readonly ServiceCollection Droid = new();

    /// <summary>
    /// IoC.Init fills IoC's own fields first. DroidIoC.Init then runs against the empty Droid
    /// collection with IsInitialized cleared, so its registrations land in Droid as on a fresh
    /// start.
    /// </summary>
    static DroidTests()
    {
        IoC.Init();
        var (services, provider) = (Services.GetValue(null), Provider.GetValue(null));
        Services.SetValue(null, Droid);
        typeof(IoC).GetProperty(nameof(IoC.IsInitialized)).SetValue(null, false);
        DroidIoC.Init();
        // Put back so the other test classes keep IoC's plain registrations.
        Services.SetValue(null, services);
        Provider.SetValue(null, provider);
    }

    readonly string _home = Environment.GetEnvironmentVariable("HOME");
    /// <summary>
    /// Each instance gets its own temporary folder. The HOME collection runs these tests one at a
    /// time, since they change a process-wide variable.
    /// </summary>
    readonly string _testHome = Directory.CreateTempSubdirectory("ts-droid").FullName;
    IServiceProvider _app;

    /// <summary>
    /// The app's data folder exists, as the host makes it.
    /// </summary>
    public DroidTests()
    {
        // Set before any service reads HOME, so the database and the backups land in the temporary
        // folder.
        Environment.SetEnvironmentVariable("HOME", _testHome);
        Directory.CreateDirectory(Path.Combine(_testHome, ".local/share"));
    }

    T Get<T>() => _app.GetRequiredService<T>();

    /// <summary>
    /// A second call closes the open connection and builds a new provider, so singletons start anew
    /// and read back from disk what the first run wrote, as after a restart.
    /// </summary>
    async Task Start()
    {
        if (_app != null) await Get<IDataService>().CloseConnection();
        _app = Droid.BuildServiceProvider();
        // IoC hands out services from this provider, so code that resolves through IoC sees the
        // same app as the test.
        Provider.SetValue(null, _app);
        await Get<IDataService>().InitConnection(null);
    }

    public void Dispose()
    {
        Task.Run(() => Get<IDataService>().CloseConnection()).Wait();
        // Drops message registrations left behind by views of this test.
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset();
        Environment.SetEnvironmentVariable("HOME", _home);
    }

    [Fact]
    public async Task CoursesStudentsAndSettingsAreKeptAcrossARestartAndBackupsGoToTheDownloadsFolder()
    {
        await Start();
        var course = await Get<ICommandService>().AddCourse("Mathe 7a", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        await Get<ICommandService>().AddNewStudentToCourse("Anna", "Berg", course);
        Get<ITeacherStudioSettingsService>().ShowStudentsLastNameFirst = true;
        // Without a sync password no backup file is written (see BackupTests).
        Get<ITeacherStudioSettingsService>().SyncPassword = "secret";
        await Get<IBackupService>().BackupDbFile("daily", false);

        await Start();
        Assert.True(Get<ITeacherStudioSettingsService>().ShowStudentsLastNameFirst);
        var kept = Assert.Single(Get<IDataService>().GetCourses(false, false));
        Assert.Equal("Anna", Assert.Single(Get<IDataService>().GetStudents(kept)).firstName);
        Assert.True(File.Exists(Path.Combine(_testHome, ".local/share/TeacherStudio.db")));
        // Backup files are named yyyyMMdd_<kind>.teacherstudio after the current day.
        Assert.True(File.Exists(Path.Combine(_testHome, "Download/TeacherStudio", DateTime.Today.ToString("yyyyMMdd") + "_daily.teacherstudio")));
    }

    [AvaloniaFact]
    public async Task ACsvOpenedFromAnotherAppShowsItsStudentsOnTheImportPage()
    {
        await Start();
        var frame = new Panel();
        ((AvaloniaNavigationService)Get<INavigationService>()).Frame = frame;
        var csv = Path.Combine(_testHome, "class.csv");
        await File.WriteAllLinesAsync(csv, ["lastname,firstname", "Jones,Jennifer", "Madlock,Max"]);

        // The CSV arrives as a file URI with no MIME type.
        new MainActivity().PerformNewIntent(new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(MainActivity))
            .SetDataAndType(global::Android.Net.Uri.Parse(new Uri(csv).AbsoluteUri), null));

        var import = Get<SettingsViewModel>().ImportStudentsSettings;
        // The import runs in the background. This waits at most 100 × 20 ms = 2 s for both rows.
        for (var tries = 0; tries < 100 && import.Students.Count < 2; tries++) await Task.Delay(20);
        Assert.Equal(["Jennifer", "Max"], import.Students.Select(s => s.FirstName));
        Assert.IsType<ImportStudentsView>(Assert.Single(frame.Children));
    }

    [Fact]
    public async Task MailAndShareGoToOtherAppsAsIntents()
    {
        await Start();
        // MAUI's platform layer needs an activity before email and share can start intents.
        Microsoft.Maui.ApplicationModel.Platform.Init(new MainActivity(), null);
        var file = Path.Combine(_testHome, "Mathe.xlsx");
        // Empty content is enough, since only the file's URI is passed on.
        File.WriteAllText(file, "");

        await Get<IEmailService>().Send(["anna@mail.example"]);
        await Get<IShareFileService>().ShareFile(new MobileStorageFileWrapper(file));

        // The last two intents, in call order: mail first, then share.
        var intents = global::Android.Content.Context.StartedIntents.TakeLast(2).ToList();
        // Recipients go to bcc, not to.
        Assert.Equal((global::Android.Content.Intent.ActionView, "mailto:?bcc=anna@mail.example"), (intents[0].Action, intents[0].Data.ToString()));
        Assert.Equal((global::Android.Content.Intent.ActionSend, new Uri(file).AbsoluteUri), (intents[1].Action, intents[1].Extras[global::Android.Content.Intent.ExtraStream]));
    }

    [Fact]
    public async Task APurchaseReportsUnpaidAndTheLicenceStaysOff()
    {
        await Start();
        var licence = Get<ILicenseService>();

        // The purchase fails, and neither the licence query nor the settings flag turns the
        // licence on afterwards.
        Assert.Equal(LicenseResponse.Failed, await licence.RequestProductPurchaseAsync("full_unlimited_license"));
        Assert.False(await licence.HasLicense("full_unlimited_license"));
        Assert.False(Get<ITeacherStudioSettingsService>().LicenseUnlimitedCoursesActive);
    }
}
