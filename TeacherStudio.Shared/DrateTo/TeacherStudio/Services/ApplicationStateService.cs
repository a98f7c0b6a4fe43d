using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The app's start: the shell calls Start once before it shows the first page.
/// </summary>
public class ApplicationStateService
{
    private readonly IDataService _dataService;
    private readonly IBackupService _backupService;
    private readonly IAutoSyncService _autoSyncService;
    private readonly ISyncService _syncService;

    public ApplicationStateService(IDataService dataService, IBackupService backupService, IAutoSyncService autoSyncService, ISyncService syncService)
    {
        _dataService = dataService;
        _backupService = backupService;
        _autoSyncService = autoSyncService;
        _syncService = syncService;
    }

    /// <summary>
    /// Opens (or creates) the database, makes the backups due at start, starts auto sync and
    /// looks for a newer online backup.
    /// </summary>
    public async Task Start()
    {
        await _dataService.InitConnection(_backupService.BackupDbFile);
        await _backupService.PerformDbBackupsOnInit();
        // Auto sync first: without an active licence it is turned off before the check reads it.
        // The check runs beside the first page, which a slow network must not hold up.
        _autoSyncService.Activate();
        _ = _syncService.CheckForNewerOnlineBackup();
    }
}
