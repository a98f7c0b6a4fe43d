namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// The one shared state of backups and syncs: whether one runs, its current step, and what
/// the last one ended in.
/// </summary>
public partial interface ISyncState
{
    bool IsSyncInProgress { get; }
    string SyncStep { get; }
    Task StartSync();
    void FinishSync();
    void SetSyncStep(string step);

    /// <summary>
    /// The data now comes from a restored backup or sync file.
    /// </summary>
    void FileRestore();
    void DecryptionFailed();
    Task ImportCanceledByLicenseState();
}
