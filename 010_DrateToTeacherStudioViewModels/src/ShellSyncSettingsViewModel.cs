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

    public ShellSyncSettingsViewModel(ISyncService syncService)
    {
        _syncService = syncService;
    }

    // Downloads the newest online backup with the progress dialog and asks before restoring it.
    public AsyncRelayCommand DownloadCommand
        => _downloadCommand ??= new AsyncRelayCommand(() => _syncService.Download(_syncService.GetSelectedCloudProvider() as ICloudDriveService, true, true));
}
