using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using TeacherStudio.Avalonia.Services;
using TeacherStudio.Core.Services;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// In the HOME collection, so it never runs in parallel with the other tests there.
/// </summary>
[Collection("HOME")]
public class BackupTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    ITeacherStudioSettingsService Settings => _app.Get<ITeacherStudioSettingsService>();
    BackupService Backup => _app.Get<BackupService>();

    // The sync password is kept encrypted under the settings id, as the settings page stores it.
    void SetSyncPassword(string password) => Settings.SyncPassword = _app.Get<IEncryptionService>().Encrypt(Settings.Id, password);

    string[] BackupFiles(string folder) => Directory.GetFiles(folder, "*.teacherstudio").Select(Path.GetFileName).Order().ToArray();

    List<string> CourseTitles() => _app.Data.GetCourses(false, false).Select(course => course.title).Order().ToList();

    [Fact]
    public async Task DatabaseIsBackedUpEncryptedAndRestored()
    {
        await _app.Start();
        await _app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        await Backup.BackupDbFile("manual", false);
        // Without a sync password no backup is written.
        Assert.Empty(BackupFiles(_app.Storage.Path));

        SetSyncPassword("geheim");
        await Backup.BackupDbFile("manual", false);
        string backupFile = Path.Combine(_app.Storage.Path, DateTime.Today.ToString("yyyyMMdd") + "_manual.teacherstudio");
        Assert.Equal([Path.GetFileName(backupFile)], BackupFiles(_app.Storage.Path));
        // The file does not hold the plain SQLite header, so its contents are encrypted.
        Assert.DoesNotContain("SQLite format", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(backupFile)));
        // Added after the backup, so the restore must drop it.
        await _app.Commands.AddCourse("Chemie", "#ff388e3c", GradingSystemEnum.Germany1To6);

        await Backup.LoadBackupFromFile(new MobileStorageFileWrapper(backupFile));

        Assert.Equal(["Physik"], CourseTitles());
        // Before restoring, the current data is backed up under the kind "restore".
        Assert.Contains(DateTime.Today.ToString("yyyyMMdd") + "_restore.teacherstudio", BackupFiles(_app.Storage.Path));
        // After a restart the restored data is still there, so it reached the database file.
        await _app.Start();
        Assert.Equal(["Physik"], CourseTitles());
    }

    [Fact]
    public async Task BackupUnderAnotherPasswordIsRefusedAndTheDataStays()
    {
        await _app.Start();
        await _app.Commands.AddCourse("Physik", "#ff388e3c", GradingSystemEnum.Germany1To6);
        SetSyncPassword("geheim");
        await Backup.BackupDbFile("manual", false);
        await _app.Commands.AddCourse("Chemie", "#ff388e3c", GradingSystemEnum.Germany1To6);
        // A changed password makes the earlier backup unreadable.
        SetSyncPassword("anders");

        await Backup.LoadBackupFromFile(new MobileStorageFileWrapper(Path.Combine(_app.Storage.Path, DateTime.Today.ToString("yyyyMMdd") + "_manual.teacherstudio")));

        // The refusal is shown by a message box. Both courses stay, before and after a restart.
        Assert.Contains(((MacStandIns)_app.Get<IMessageBoxService>()).Messages, message => message.StartsWith(DrateTo.TeacherStudio.Localization.Resources.RestoreBackupDecryptionNotPossibleCaption));
        Assert.Equal(["Chemie", "Physik"], CourseTitles());
        await _app.Start();
        Assert.Equal(["Chemie", "Physik"], CourseTitles());
    }

    [Fact]
    public async Task UpdateAndDailyBackupsAreWrittenOnStartIntoTheBackupFolder()
    {
        await _app.Start();
        var backupFolder = Directory.CreateTempSubdirectory("ts-backups").FullName;
        Settings.AutomaticDailyBackupFolderToken = backupFolder;
        Settings.IsAutomaticDailyBackupActive = true;
        SetSyncPassword("geheim");
        string today = DateTime.Today.ToString("yyyyMMdd");

        // With the seen version at 0.9, the first call writes only the update backup and returns
        // true.
        Settings.SeenUpdateHistoryVersion = "0.9";
        Assert.True(await Backup.PerformDbBackupsOnInit());
        Assert.Equal([today + "_update.teacherstudio"], BackupFiles(backupFolder));

        Settings.SeenUpdateHistoryVersion = "1.0";
        // The next call writes the daily backup. After that, the day is done and false comes back,
        // even across a restart.
        Assert.True(await Backup.PerformDbBackupsOnInit());
        Assert.False(await Backup.PerformDbBackupsOnInit());
        await _app.Start();
        Assert.False(await Backup.PerformDbBackupsOnInit());

        Assert.Equal([today + "_daily.teacherstudio", today + "_update.teacherstudio"], BackupFiles(backupFolder));
        Assert.Equal(DateTime.Today, Settings.LastAutomaticBackup);
        // The folder token given is also read back as the backup folder path.
        Assert.Equal(backupFolder, Settings.AutomaticDailyBackupFolderPath);
    }
}
