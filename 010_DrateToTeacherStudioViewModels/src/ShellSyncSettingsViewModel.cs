using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The sync button of the shell.
/// </summary>
public class ShellSyncSettingsViewModel : ObservableRecipient
{
    private readonly ISyncService _syncService;
    private AsyncRelayCommand? _downloadCommand;
    private AsyncRelayCommand? _uploadCommand;

    public ShellSyncSettingsViewModel(ISyncService syncService)
    {
        _syncService = syncService;
    }

    // Downloads the newest online backup with the progress dialog and asks before restoring it.
    public AsyncRelayCommand DownloadCommand
        => _downloadCommand ??= new AsyncRelayCommand(() => _syncService.Download(_syncService.GetSelectedCloudProvider() as ICloudDriveService, true, true));

    // Uploads the local data with the progress dialog.
    public AsyncRelayCommand UploadCommand
        => _uploadCommand ??= new AsyncRelayCommand(() => _syncService.Upload(_syncService.GetSelectedCloudProvider() as ICloudDriveService, true));
}
