using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IBackupService
{
    /// <summary>
    /// Writes the encrypted sync file of all data; without a destination it goes to the
    /// temporary folder.
    /// </summary>
    Task<IStorageFileWrapper> CreateSyncFile(bool anonymize, bool showFeedback, IStorageFileWrapper? syncDestFile = null);

    /// <summary>
    /// Decrypts, unpacks and imports a sync file lying in the temporary folder.
    /// </summary>
    Task Extract(string syncFilename, bool userConfirmation);

    /// <summary>
    /// Restores a .tssync or .teacherstudio file.
    /// </summary>
    Task LoadBackupFromFile(IStorageFileWrapper? importFile);

    /// <summary>
    /// Writes the sync file to a place the user picks; LoadBackupFrom restores a file the user picks.
    /// </summary>
    Task BackupSyncFileAs(bool anonymize = false);
    Task LoadBackupFrom();
    void ShowSyncInProgressDialog();

    /// <summary>
    /// Copies the database file aside.
    /// </summary>
    Task BackupDbFile(string reason, bool showFeedback);

    /// <summary>
    /// The backups due at start: after an update, and once a day.
    /// </summary>
    Task<bool> PerformDbBackupsOnInit();
}

/// <summary>
/// Why a database backup is written; its lowercase name goes into the file name.
/// </summary>
public enum BackupReason
{
    Update,
    Daily,
    Restore,
}
