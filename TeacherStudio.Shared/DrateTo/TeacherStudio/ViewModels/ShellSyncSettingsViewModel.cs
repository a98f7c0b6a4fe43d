using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The sync button of the shell. As on the sync page, upload and download need the sync password.
/// </summary>
public class ShellSyncSettingsViewModel : ObservableRecipient
{
    private readonly ISyncService _syncService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private AsyncRelayCommand? _downloadCommand;
    private AsyncRelayCommand? _uploadCommand;

    public ShellSyncSettingsViewModel(ISyncService syncService, ITeacherStudioSettingsService settingsService)
    {
        _syncService = syncService;
        _settingsService = settingsService;
    }

    private bool HasSyncPassword() => !string.IsNullOrEmpty(_settingsService.SyncPassword);

    // Downloads the newest online backup with the progress dialog and asks before restoring it.
    public AsyncRelayCommand DownloadCommand
        => _downloadCommand ??= new AsyncRelayCommand(() => _syncService.Download(_syncService.GetSelectedCloudProvider() as ICloudDriveService, true, true), HasSyncPassword);

    // Uploads the local data with the progress dialog.
    public AsyncRelayCommand UploadCommand
        => _uploadCommand ??= new AsyncRelayCommand(() => _syncService.Upload(_syncService.GetSelectedCloudProvider() as ICloudDriveService, true), HasSyncPassword);
}
