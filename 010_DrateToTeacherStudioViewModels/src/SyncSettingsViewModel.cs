using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The sync settings page, also shown in the sync-in-progress dialog: the password every backup is
/// encrypted with, and the backups to and from files. Without a password the backup commands are
/// disabled, as the backup service writes nothing then.
/// </summary>
public partial class SyncSettingsViewModel : ObservableObject
{
    private AsyncRelayCommand? _backupCommand;
    private AsyncRelayCommand? _restoreCommand;
    private AsyncRelayCommand? _saveBackupAsCommand;
    private AsyncRelayCommand? _saveAnonymousBackupCommand;

    /// <summary>
    /// Kept encrypted under the settings id, where the backup service decrypts it.
    /// </summary>
    public string SyncPassword
    {
        get => _encryptionService.Decrypt(_settingsService.Id, _settingsService.SyncPassword);
        set
        {
            _settingsService.SyncPassword = string.IsNullOrEmpty(value) ? string.Empty : _encryptionService.Encrypt(_settingsService.Id, value);
            OnPropertyChanged();
            OnPropertyChanged(nameof(HasSyncPassword));
            BackupCommand.NotifyCanExecuteChanged();
            RestoreCommand.NotifyCanExecuteChanged();
            SaveBackupAsCommand.NotifyCanExecuteChanged();
            SaveAnonymousBackupCommand.NotifyCanExecuteChanged();
        }
    }

    public bool HasSyncPassword => !string.IsNullOrEmpty(_settingsService.SyncPassword);

    // The database file, encrypted, into the backup folder (Downloads/TeacherStudio unless one is set).
    public AsyncRelayCommand BackupCommand
        => _backupCommand ??= new AsyncRelayCommand(() => _backupService.BackupDbFile("manual", true), () => HasSyncPassword);

    // A .teacherstudio or .tssync file the user picks.
    public AsyncRelayCommand RestoreCommand
        => _restoreCommand ??= new AsyncRelayCommand(_backupService.LoadBackupFrom, () => HasSyncPassword);

    // A .tssync file to a place the user picks.
    public AsyncRelayCommand SaveBackupAsCommand
        => _saveBackupAsCommand ??= new AsyncRelayCommand(() => _backupService.BackupSyncFileAs(false), () => HasSyncPassword);

    public AsyncRelayCommand SaveAnonymousBackupCommand
        => _saveAnonymousBackupCommand ??= new AsyncRelayCommand(() => _backupService.BackupSyncFileAs(true), () => HasSyncPassword);
}
