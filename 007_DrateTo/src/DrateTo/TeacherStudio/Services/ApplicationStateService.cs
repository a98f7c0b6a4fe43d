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

    public ApplicationStateService(IDataService dataService, IBackupService backupService, IAutoSyncService autoSyncService)
    {
        _dataService = dataService;
        _backupService = backupService;
        _autoSyncService = autoSyncService;
    }

    /// <summary>
    /// Opens (or creates) the database, makes the backups due at start and starts auto sync.
    /// </summary>
    public async Task Start()
    {
        await _dataService.InitConnection(_backupService.BackupDbFile);
        await _backupService.PerformDbBackupsOnInit();
        _autoSyncService.Activate();
    }
}
