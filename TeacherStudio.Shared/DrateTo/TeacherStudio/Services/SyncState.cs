using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Shared by the backup and sync services and the views that show their progress; the step
/// keeps the outcome of the last run until the next one starts.
/// </summary>
public partial class SyncState(IMessageBoxService messageBoxService) : ObservableObject, ISyncState
{
    private bool _isSyncInProgress;
    private string _syncStep = string.Empty;

    public bool IsSyncInProgress
    {
        get => _isSyncInProgress;
        private set => SetProperty(ref _isSyncInProgress, value);
    }

    public string SyncStep
    {
        get => _syncStep;
        private set => SetProperty(ref _syncStep, value);
    }

    public Task StartSync()
    {
        SyncStep = string.Empty;
        IsSyncInProgress = true;
        return Task.CompletedTask;
    }

    public void FinishSync() => IsSyncInProgress = false;

    public void SetSyncStep(string step) => SyncStep = step;

    public void FileRestore() => SyncStep = Resources.RestoreSuccessfull;

    public void DecryptionFailed() => SyncStep = Resources.RestoreBackupDecryptionNotPossibleCaption;

    public async Task ImportCanceledByLicenseState()
    {
        await messageBoxService.ShowAsync(Resources.SyncErrorNoLicense, Resources.SyncImportFailedCaption);
    }
}
