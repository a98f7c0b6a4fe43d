using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The sync settings page, also shown in the sync-in-progress dialog: the password every backup is
/// encrypted with, and the backups to and from files. Without a password the backup commands are
/// disabled, as the backup service writes nothing then. The cloud part: the provider, its sign-in,
/// sync now, auto sync and the newer-online-copy check.
/// </summary>
public partial class SyncSettingsViewModel : ObservableObject
{
    private AsyncRelayCommand? _backupCommand;
    private AsyncRelayCommand? _restoreCommand;
    private AsyncRelayCommand? _saveBackupAsCommand;
    private AsyncRelayCommand? _saveAnonymousBackupCommand;
    private AsyncRelayCommand? _uploadCommand;
    private AsyncRelayCommand? _downloadCommand;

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
            UploadCommand.NotifyCanExecuteChanged();
            DownloadCommand.NotifyCanExecuteChanged();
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

    public List<ICloudProvider> CloudProviders => _syncService.GetCloudProviders();

    /// <summary>
    /// Stored as the provider's number; a change signs out of the provider before it, whose tokens
    /// the new one can't use.
    /// </summary>
    public ICloudProvider SelectedCloudProvider
    {
        get => _syncService.GetSelectedCloudProvider();
        set
        {
            if (value is null || _settingsService.CloudProvider == (int)value.CloudProvider)
            {
                return;
            }

            if (IsSignedIn)
            {
                _ = LogoutCommand.ExecuteAsync(null);
            }
            _settingsService.CloudProvider = (int)value.CloudProvider;
            UpdateSignInState();
        }
    }

    public string LastSyncDate => _settingsService.LastSyncDate == DateTime.MinValue ? "-" : _settingsService.LastSyncDate.ToLocalTime().ToString("g");

    public AsyncRelayCommand UploadCommand
        => _uploadCommand ??= new AsyncRelayCommand(async () =>
        {
            await _syncService.Upload(SelectedCloudProvider as ICloudDriveService, true);
            UpdateSignInState();
        }, () => HasSyncPassword);

    public AsyncRelayCommand DownloadCommand
        => _downloadCommand ??= new AsyncRelayCommand(async () =>
        {
            await _syncService.Download(SelectedCloudProvider as ICloudDriveService, true, true);
            UpdateSignInState();
        }, () => HasSyncPassword);

    public bool CheckForNewerOnlineBackup
    {
        get => _settingsService.CheckForNewerOnlineBackup;
        set
        {
            _settingsService.CheckForNewerOnlineBackup = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// A TeacherStudio+ feature: AutoSyncService turns it off again while the licence is not
    /// active. The first time it stays on, the database in the cloud is chosen.
    /// </summary>
    public bool IsAutoSyncActive
    {
        get => _settingsService.IsAutoSyncActive;
        set
        {
            if (value == _settingsService.IsAutoSyncActive)
            {
                return;
            }

            if (value)
            {
                _settingsService.IsAutoSyncActive = true;
                OnPropertyChanged();
                _autoSyncService.Activate();
                if (_settingsService.IsAutoSyncActive && !_settingsService.IsAutoSyncSetup)
                {
                    _ = SetupAutoSync();
                }
            }
            else
            {
                _autoSyncService.Deactivate();
                OnPropertyChanged();
            }
        }
    }

    // Auto sync can be switched on after the first upload or download.
    public bool CanActivateAutoSync => IsSignedIn && _settingsService.LastSyncDate != DateTime.MinValue;

    private async Task SetupAutoSync()
    {
        var setup = _requestScopeFactory.CreateSetupAutoSync(SelectedCloudProvider as ICloudDriveService);
        if (await _contentDialogService.ShowAsync(setup) == DialogResult.Yes)
        {
            _settingsService.IsAutoSyncSetup = true;
        }
        else
        {
            _autoSyncService.Deactivate();
        }
    }
}
