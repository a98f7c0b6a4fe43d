using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using Avalonia.Platform.Storage;
using DrateTo.Common;
using DrateTo.Common.Exceptions;
using DrateTo.TeacherStudio;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Newtonsoft.Json;
using CreationCollisionOption = DrateTo.ServiceInterfaces.CreationCollisionOption;

namespace TeacherStudio.Core.Services;

public class BackupService :  IBackupService
{
    private readonly ISyncState _syncState;
    private readonly IToastService _toastService;
    private readonly IStorageService _storageService;
    private readonly IMessageBoxService _messageBoxService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IEncryptionService _encryptionService;
    private readonly ILoggingService _loggingService;
    private readonly IFileSavePickerService _fileSavePickerService;
    private readonly IFileOpenPickerService _fileOpenPickerService;
    private readonly IApplicationInfoService _applicationInfoService;
    private readonly IPlatformService _platformService;
    private readonly INavigationService _navigationService;
    private readonly IApiContractService _apiContractService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IContentDialogService _customContentDialogService;
    private readonly IEmailService _emailService;
    private readonly IShareFileService _shareFileService;
    private readonly IDataService _dataService;
    private JsonSerializerSettings _jsonSerializerSettings;

    public BackupService(ISyncState syncState, 
                         IToastService toastService, 
                         IStorageService storageService, 
                         IMessageBoxService messageBoxService,
                         ITeacherStudioSettingsService settingsService,
                         IEncryptionService encryptionService,
                         ILoggingService loggingService,
                         IFileSavePickerService fileSavePickerService,
                         IFileOpenPickerService fileOpenPickerService,
                         IApplicationInfoService applicationInfoService,
                         IPlatformService platformService,
                         INavigationService navigationService,
                         IApiContractService apiContractService,
                         IContentDialogService contentDialogService,
                         IContentDialogService customContentDialogService,
                         IEmailService emailService,
                         IShareFileService shareFileService
        )
    {
        _syncState = syncState;
        _toastService = toastService;
        _storageService = storageService;
        _messageBoxService = messageBoxService;
        _settingsService = settingsService;
        _encryptionService = encryptionService;
        _loggingService = loggingService;
        _fileSavePickerService = fileSavePickerService;
        _fileOpenPickerService = fileOpenPickerService;
        _applicationInfoService = applicationInfoService;
        _platformService = platformService;
        _navigationService = navigationService;
        _apiContractService = apiContractService;
        _contentDialogService = contentDialogService;
        _customContentDialogService = customContentDialogService;
        _emailService = emailService;
        _shareFileService = shareFileService;
        _dataService = IoC.GetService<IDataService>();
    }


    /// <summary>
    /// Maps the enum to its lowercase name, so the reason part of the backup file name is "update",
    /// "daily" or "restore", which GetDisplayFilename later matches with StartsWith.
    /// </summary>
    public async Task BackupDbFile(BackupReason reason, bool showFeedback)
    {
        await BackupDbFile(reason.ToString().ToLowerInvariant(), showFeedback);
    }

    /// <summary>
    ///     Backups the db file.
    /// </summary>
    /// <param name="reason">The reason.</param>
    /// <param name="showFeedback">if set to <c>true</c> [show feedback].</param>
    public async Task BackupDbFile(string reason, bool showFeedback)
    {
        // The connection is closed first so the database file can be read as a whole while nothing
        // writes to it. It is reopened only after a backup attempt finishes without throwing.
        await _dataService.CloseConnection();
        using (IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder())
        {
            try
            {
                using (IStorageFileWrapper dbFile = await localFolder.GetFileAsync(_dataService.DBName))
                {
                    if (dbFile != null)
                    {
                        await BackupDbFile(dbFile, reason, showFeedback);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // If the database file is missing, this returns before OpenConnection runs, so the
                // connection stays closed.
                return;
            }

            await _dataService.OpenConnection();
        }
    }

    /// <summary>
    ///     Called when [init].
    /// </summary>
    public async Task<bool> PerformDbBackupsOnInit()
    {
        // An update backup is due when the running version is newer than the last version whose
        // update history was seen. If either string fails to parse, that branch is skipped. This
        // method does not advance SeenUpdateHistoryVersion.
        if (Version.TryParse(_applicationInfoService.GetApplicationVersion(), out Version vCurrent) && Version.TryParse(_settingsService.SeenUpdateHistoryVersion, out Version vSeen) && vCurrent > vSeen)
        {
            await BackupDbFile(BackupReason.Update, false);
            // The fixed one-second pause runs only after an update-time backup.
            await Task.Delay(1000);
            return true;
        }

        // LastAutomaticBackup is compared by date, so at most one daily backup is made per
        // calendar day. It is set only after BackupDbFile returns, and since that method catches
        // its own errors, a failed backup still counts as done for the day.
        if (_settingsService.LastAutomaticBackup < DateTime.Today.Date && _settingsService.IsAutomaticDailyBackupActive)
        {
            await BackupDbFile(BackupReason.Daily, false);
            _settingsService.LastAutomaticBackup = DateTime.Today.Date;
            return true;
        }

        return false;
    }

    /// <summary>
    ///     Backups the db file method.
    /// </summary>
    /// <param name="dbFile"></param>
    /// <param name="reason"></param>
    /// <param name="showFeedback"></param>
    private async Task BackupDbFile(IStorageFileWrapper dbFile, string reason, bool showFeedback)
    {
        try
        {
            // keine Passwortverschlüsselung, dann keine Sicherungsverschlüsselung
            if (string.IsNullOrEmpty(_settingsService.SyncPassword))
            {
                return;
            }

            // The name has the form date_reason.teacherstudio, for example
            // "20240131_daily.teacherstudio". LoadBackup splits on '_' and reads parts[0] as
            // yyyyMMdd and parts[1] as the reason, so the reason must not start with another '_'.
            string backupFileName = DateTime.Today.ToString("yyyyMMdd") + "_" + reason + ".teacherstudio";
            // The download folder is used only when no custom folder token is configured.
            if (!await BackupDbFileToCustomFolder(dbFile, backupFileName))
            {
                await BackupDbFileToDownloadsFolder(dbFile, backupFileName);
            }

            if (showFeedback)
            {
                _toastService.Show(Resources.BackupSuccessfull);
            }
        }
        catch (Exception e)
        {
            await HandleBackupDbFileException(reason, showFeedback, e);
        }
    }

    private async Task HandleBackupDbFileException(string reason, bool showFeedback, Exception e)
    {
        // The log is saved right away so the failure is recorded even when no feedback is shown.
        _loggingService.LogException("BackupDB " + reason, e);
        await _loggingService.SaveLog();
        if (showFeedback)
        {
            _toastService.Show(Resources.AutomaticBackupFailed, e.Message, ToastDuration.Long);
        }
    }


    /// <summary>
    /// This does nothing when the storage service has no download-folder support.
    /// </summary>
    private async Task BackupDbFileToDownloadsFolder(IStorageFileWrapper dbFile, string backupFileName)
    {
        if (_storageService is IDownloadFolder hf)
        {
            // On desktop, copies go into a "TeacherStudio" subfolder of downloads. On other
            // platforms they go into the downloads root.
            string subfolder = _platformService.IsDesktop ? "TeacherStudio" : string.Empty;
            using (IStorageFileWrapper backupFile = await hf.CreateFileInDownloads(subfolder, backupFileName, CreationCollisionOption.GenerateUniqueName))
            {
                await WriteBackupDbFile(dbFile, backupFile);
            }
        }
    }

    /// <summary>
    /// Returns true whenever a token is set, even if the folder can't be resolved. In that case no
    /// copy is written and the download folder is not tried.
    /// </summary>
    private async Task<bool> BackupDbFileToCustomFolder(IStorageFileWrapper dbFile, string backupFileName)
    {
        if (!string.IsNullOrEmpty(_settingsService.AutomaticDailyBackupFolderToken)) 
        {
            IStorageFolderWrapper? backupFolder = await _storageService.GetFolderFromPathAsync(_settingsService.AutomaticDailyBackupFolderToken);
            if (backupFolder != null)
            {
                // The stored folder name and path are refreshed from the resolved folder on every
                // backup.
                _settingsService.AutomaticDailyBackupFolderName = backupFolder.Name;
                _settingsService.AutomaticDailyBackupFolderPath = backupFolder.FullPath;
                // GenerateUniqueName keeps several backups with the same reason on the same day
                // from overwriting each other.
                using (IStorageFileWrapper backupFile = await backupFolder.CreateFileAsync(backupFileName, CreationCollisionOption.GenerateUniqueName))
                {
                    await WriteBackupDbFile(dbFile, backupFile);
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// The whole database is read into memory, encrypted with the sync password and written out,
    /// then the copy is read back and compared.
    /// </summary>
    private async Task WriteBackupDbFile(IStorageFileWrapper dbFile, IStorageFileWrapper backupFile)
    {
        using (Stream sourceStream = await dbFile.OpenStreamForReadAsync())
        {
            using (Stream destinationStream = await backupFile.OpenStreamForWriteAsync())
            {
                var data = new byte[sourceStream.Length];
                await sourceStream.ReadAsync(data, 0, (int)sourceStream.Length);
                string password = _settingsService.SyncPassword;
                // A stored SyncPassword is itself encrypted under Id. It is decrypted only when
                // both values are present; otherwise the stored value is used as the key as it is.
                if (!string.IsNullOrEmpty(_settingsService.Id) && !string.IsNullOrEmpty(_settingsService.SyncPassword))
                {
                    password = _encryptionService.Decrypt(_settingsService.Id, _settingsService.SyncPassword);
                }

                byte[] encryptedData = _encryptionService.Encrypt(password, data);
                await destinationStream.WriteAsync(encryptedData, 0, encryptedData.Length);
                await destinationStream.FlushAsync();
                destinationStream.Dispose();
                await sourceStream.FlushAsync();
                sourceStream.Dispose();
            }
        }

        // Validation runs after both streams are closed, so the backup file is complete on disk
        // before it is read back.
        await ValidateBackupDbFile(dbFile, backupFile);
    }

    /// <summary>
    /// The check decrypts the backup into a temporary file and compares it byte for byte with the
    /// database. Any failure, including a wrong password, is shown as a message box rather than
    /// thrown, so the caller never sees it as an error.
    /// </summary>
    private async Task ValidateBackupDbFile(IStorageFileWrapper dbFile, IStorageFileWrapper backupFile)
    {
        try
        {
            using (IStorageFolderWrapper tempFolder = await _storageService.GetTemporaryFolder())
            {
                using (IStorageFileWrapper tmpFile = await tempFolder.CreateFileAsync("sbv_" + Path.GetRandomFileName(), CreationCollisionOption.ReplaceExisting))
                {
                    using (Stream sourceStream = await backupFile.OpenStreamForReadAsync())
                    {
                        using (Stream destinationStream = await tmpFile.OpenStreamForWriteAsync())
                        {
                            var data = new byte[sourceStream.Length];
                            await sourceStream.ReadAsync(data, 0, (int)sourceStream.Length);
                            // Unlike the write path, this always decrypts through Id and gives up
                            // if the result is empty.
                            string password = _encryptionService.Decrypt(_settingsService.Id, _settingsService.SyncPassword);
                            if (string.IsNullOrEmpty(password))
                            {
                                throw new NotSupportedException("LoadBackupFile: Empty legacy password");
                            }

                            byte[] decryptedData = _encryptionService.Decrypt(password, data);
                            await destinationStream.WriteAsync(decryptedData, 0, decryptedData.Length);
                            await destinationStream.FlushAsync();
                            destinationStream.Dispose();
                            await sourceStream.FlushAsync();
                            sourceStream.Dispose();
                            using (Stream sourceDbFileStream = await dbFile.OpenStreamForReadAsync())
                            {
                                var dbData = new byte[sourceDbFileStream.Length];
                                await sourceDbFileStream.ReadAsync(dbData, 0, (int)sourceDbFileStream.Length);
                                // A mismatch is reported with both sizes. The message is shown
                                // even when the sizes match and only the content differs.
                                if (!decryptedData.SequenceEqual(dbData))
                                {
                                    await _messageBoxService.ShowAsync(
                                        string.Format(
                                            Resources
                                                .BackupFailedWrongFilesize,
                                            dbData.Length.ToFileSize(),
                                            decryptedData.Length.ToFileSize()), Resources.BackupFailed);
                                }
                            }
                        }
                    }

                    try
                    {
                        // The temporary plaintext copy is removed. A failed delete must not turn a
                        // valid backup into a reported failure.
                        await tmpFile.DeleteAsync();
                    }
                    catch (Exception)
                    {
                        // Suppress exceptions
                    }
                }
            }
        }
        catch (Exception e)
        {
            await _messageBoxService.ShowAsync(
                string.Format(Resources.BackupNotValid,
                    backupFile.Name) + "\n\n" + e.Message,
                Resources.BackupFailed);
        }
    }

    /// <summary>
    ///     Loads the backup automatically.
    /// </summary>
    public async Task LoadBackup()
    {
        await _syncState.StartSync();
        try
        {
            if (_storageService is IDownloadFolder hf)
            {
                IStorageFolderWrapper downloadFolder = await hf.GetDownloadsFolder(string.Empty);
                if (downloadFolder != null)
                {
                    if (downloadFolder.Exists())
                    {
                        var allBackupFiles = new List<IStorageFileWrapper>();
                        IReadOnlyList<IStorageFileWrapper>? filteredDownloadFolderContent = await downloadFolder.GetFilesAsync("*.teacherstudio");
                        var displayFileNames = new List<string>();
                        foreach (IStorageFileWrapper file in filteredDownloadFolderContent)
                        {
                            try
                            {
                                string fileName = file.Name;
                                DateTime lastWriteTime = await file.GetLastWriteTime();
                                // Any file whose name doesn't parse is silently left out of the
                                // list. allBackupFiles and displayFileNames are only added to
                                // together, so they stay index-aligned for the selection dialog.
                                string[] parts = fileName
                                    .Replace(".teacherstudio", "")
                                    .LastSeparatedPart(new[] { '/' })
                                    .Split('_');
                                string displayFilename = GetDisplayFilename(lastWriteTime, parts);
                                displayFileNames.Add(displayFilename);
                                allBackupFiles.Add(file);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        foreach (IStorageFileWrapper file in (await downloadFolder.GetFilesAsync("*.tssync")).ToList())
                        {
                            try
                            {
                                string name = file.DisplayName;
                                var displayFilename = string.Empty;
                                // Handles names from PickSyncDestFile, which look like
                                // "TeacherStudio_Backup31_01_2024". A name with the "_Anonymized"
                                // suffix fails ParseExact and is skipped.
                                if (file.DisplayName.StartsWith("TeacherStudio_Backup"))
                                {
                                    displayFilename = DateTime.ParseExact(
                                            name.Replace(".tssync", "")
                                                .LastSeparatedPart(new[] { '/' })
                                                .Replace("TeacherStudio_Backup", ""),
                                            "dd_MM_yyyy",
                                            CultureInfo.InvariantCulture)
                                        .ToDayString(true)
                                        + " - ";
                                }

                                // Handles names from GetSyncFilename, which look like
                                // "teacherstudio-sync-20240131___abc…". The date is the part
                                // before "___".
                                if (file.DisplayName.StartsWith("teacherstudio-sync-"))
                                {
                                    displayFilename = DateTime.ParseExact(
                                            name.Replace(".tssync", "")
                                                .LastSeparatedPart(new[] { '/' })
                                                .Replace("teacherstudio-sync-", "").Split("___",
                                                    StringSplitOptions.RemoveEmptyEntries)[0],
                                            "yyyyMMdd",
                                            CultureInfo.InvariantCulture)
                                        .ToDayString(true)
                                        + " - ";
                                }

                                displayFilename += Resources.BackupReasonCopied;
                                displayFileNames.Add(displayFilename);
                                allBackupFiles.Add(file);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        int index = await _contentDialogService.ShowSelectionDialog(Resources
                            .ImportExportSettingsRestoreCommand, Resources.Choose,
                            displayFileNames);
                        // The value -1 means the dialog was cancelled.
                        if (index > -1)
                        {
                            IStorageFileWrapper ffile = allBackupFiles[index];
                            await LoadBackupFromFile(ffile);
                        }
                    }
                    else
                    {
                        // This message appears only when the downloads folder does not exist. An
                        // existing folder with no backups still opens an empty selection dialog.
                        await _messageBoxService.ShowAsync(Resources.NoAutomaticBackupsFoundMessage,
                            Resources.NoAutomaticBackupsFound);
                    }
                }
            }
        }
        finally
        {
            _syncState.FinishSync();
        }
    }

    /// <summary>
    /// parts[0] must be yyyyMMdd and parts[1] must exist; otherwise this throws and the caller
    /// skips the file. A reason that matches none of the prefixes gets the date and time only.
    /// </summary>
    private string GetDisplayFilename(DateTime lastWriteTime, string[] parts)
    {
        string displayFilename = DateTime.ParseExact(parts[0], "yyyyMMdd",
                CultureInfo.InvariantCulture).ToDayString(true)
                                    + " "
                                    + lastWriteTime
                                    + "  - ";

        string reason = parts[1];

        if (reason.StartsWith("update"))
        {
            displayFilename += Resources.BackupReasonUpdate;
        }

        if (reason.StartsWith("daily"))
        {
            displayFilename += Resources.BackupReasonDaily;
        }

        if (reason.StartsWith("manual"))
        {
            displayFilename += Resources.BackupReasonManually;
        }

        if (reason.StartsWith("restore"))
        {
            // Restore reasons may carry a detail in parentheses, for example "restore(x)", which
            // is appended after the label.
            var restoreReason = reason.Between("(", ")");
            if (string.IsNullOrEmpty(restoreReason))
            {
                displayFilename += Resources.BackupReasonRestore;
            }
            else
            {
                displayFilename += Resources.BackupReasonRestore + " " + restoreReason;
            }
        }

        if (reason == "forcedbupdate" || reason.StartsWith("dbupdate_from_"))
        {
            displayFilename += Resources.BackupReasonForceDbUpdate;
        }

        return displayFilename;
    }


    /// <summary>
    ///     Checks the backup file size.
    /// </summary>
    /// <param name="destinationFile">The destination file.</param>
    private async Task CheckBackupFileSize(IStorageFileWrapper destinationFile)
    {
        if (await destinationFile.GetSizeAsync() == 0)
        {
            await _messageBoxService.ShowAsync(Resources.BackupEmpty,
                Resources.BackupFailed);
        }
    }

    /// <summary>
    ///     Picks the sync dest file.
    /// </summary>
    /// <param name="anonymize">if set to <c>true</c> [anonymize].</param>
    /// <returns>
    ///     Task&lt;IStorageFileWrapper&gt;
    /// </returns>
    public async Task<IStorageFileWrapper?> PickSyncDestFile(bool anonymize)
    {
        IFileSavePicker fileSavePicker = _fileSavePickerService.CreateFileSavePicker();
        fileSavePicker.FileTypeChoices.Add(new KeyValuePair<string, IList<string>>(Resources.TeacherStudioBackupFile, new List<string> { ".tssync" }));
        fileSavePicker.DefaultFileExtension = ".tssync";
        // Produces a name like "TeacherStudio_Backup31_01_2024", which LoadBackup parses with
        // "dd_MM_yyyy".
        fileSavePicker.SuggestedFileName = "TeacherStudio_Backup" + DateTime.Today.ToString("dd_MM_yyyy");
        if (anonymize)
        {
            fileSavePicker.SuggestedFileName += "_" + Resources.Anonymized;
        }
        fileSavePicker.SettingsIdentifier = "BackupFileSavePicker";
        return await fileSavePicker.PickSaveFileAsync();
    }

    /// <summary>
    ///     Backups the sync file as.
    /// </summary>
    /// <param name="anonymize">if set to <c>true</c> [anonymize].</param>
    public async Task BackupSyncFileAs(bool anonymize = false)
    {
        await _syncState.StartSync();
        try
        {
            using (IStorageFileWrapper? syncDestFile = await PickSyncDestFile(anonymize))
            {
                if (syncDestFile != null)
                {
                    if (syncDestFile.IsValid())
                    {
                        try
                        {
                            await CreateSyncFile(anonymize, true, syncDestFile);
                        }
                        catch (Exception e)
                        {
                            // On a model validation error, the sync state and dialogs are closed
                            // here and the method returns early. The finally block then calls
                            // FinishSync a second time.
                            if (e is ModelValidationException mve)
                            {
                                await _messageBoxService.ShowAsync(
                                    string.Format(Resources.SyncUploadModelInvalidMessage, e.Message),
                                    Resources.SyncUploadModelInvalidCaption);

                                _syncState.FinishSync();
                                HideSyncInProgressDialog();
                                _contentDialogService.Cancel();
                                _customContentDialogService.Cancel();
                                return; // ->aborted
                            }

                            await _messageBoxService.ShowAsync(e.Message, Resources.BackupFailed);
                        }
                    }
                }
                else
                {
                    return; //->aborted
                }
            }
        }
        finally
        {
            _syncState.FinishSync();
        }
    }

    /// <summary>
    /// Without a destination, the archive goes to a temp file with a generated name. The temporary
    /// source folder from the data service is disposed whether or not the backup succeeds.
    /// </summary>
    public async Task<IStorageFileWrapper> CreateSyncFile(bool anonymize, bool showFeedback,
        IStorageFileWrapper? syncDestFile = null)
    {
        if (syncDestFile == null)
        {
            using (IStorageFolderWrapper tempFolder = await _storageService.GetTemporaryFolder())
            {
                GetSyncFilename(anonymize, out string syncFilename, out _);
                syncDestFile = await tempFolder.CreateFileAsync(syncFilename, CreationCollisionOption.ReplaceExisting);
            }
        }

        IStorageFolderWrapper syncSourceFolder = await _dataService.CreateSyncFiles(anonymize);
        try
        {
            await BackupSyncFile(syncSourceFolder, syncDestFile, anonymize, showFeedback);
            return syncDestFile;
        }
        finally
        {
            syncSourceFolder?.Dispose();
        }
    }

    /// <summary>
    /// Steps: write metadata into the source folder, zip it to a plain temp file, delete the
    /// source, encrypt into a second file, delete the plain file, then copy to the destination. The
    /// returned file is the encrypted intermediate, not syncDestFile.
    /// </summary>
    public async Task<IStorageFileWrapper> BackupSyncFile(IStorageFolderWrapper syncSourceFolder, IStorageFileWrapper syncDestFile, bool anonymize, bool showFeedback)
    {
        // Metadata must be written before zipping, because ImportCheckMetadata requires a
        // "metadata" file inside the archive.
        await WriteMetaData(syncSourceFolder);
        _syncState.SetSyncStep(Resources.SyncStepCompressData);
        GetSyncFilename(anonymize, out string syncFilename, out string syncFilenamePlain);

        IStorageFolderWrapper syncDestFolder = await _storageService.GetTemporaryFolder();
        // The zip goes to the same temporary folder from which syncFilenamePlain is read back
        // below.
        await syncSourceFolder.ZipToFile(syncDestFolder, syncFilenamePlain);
        try
        {
            await syncSourceFolder.DeleteAsync();
        }
        catch (Exception ex)
        {
            _loggingService.LogException("Sync - CreateSyncFiles - syncFolder.DeleteAsync()", ex);
        }

        // verschlüsseln plain filename + .tssync rein, sync filename + .tssync raus
        _syncState.SetSyncStep(Resources.SyncStepEncryptData);

        IStorageFileWrapper syncFileEncrypted;
        using (IStorageFolderWrapper temporaryFolder = await _storageService.GetTemporaryFolder())
        {
            using (IStorageFileWrapper syncFilePlain = await temporaryFolder.GetFileAsync(syncFilenamePlain))
            {
                // On the IsXF platform, the encrypted copy is also kept in the downloads root,
                // where LoadBackup can find it.
                if (_platformService.IsXF && _storageService is IDownloadFolder downloadFolder)
                {
                    syncFileEncrypted = await downloadFolder.CreateFileInDownloads(string.Empty, syncFilename, CreationCollisionOption.GenerateUniqueName);
                }
                else
                {
                    syncFileEncrypted = await temporaryFolder.CreateFileAsync(syncFilename, CreationCollisionOption.ReplaceExisting);
                }
                using (Stream sourceStream = await syncFilePlain.OpenStreamForReadAsync())
                {
                    using (Stream destinationStream = await syncFileEncrypted.OpenStreamForWriteAsync())
                    {
                        var data = new byte[sourceStream.Length];
                        await sourceStream.ReadAsync(data, 0, (int)sourceStream.Length);
                        // Unlike the daily backup, this always decrypts the password through Id
                        // and doesn't check for an empty result.
                        var password = _encryptionService.Decrypt(_settingsService.Id, _settingsService.SyncPassword);
                        var encryptedData = _encryptionService.Encrypt(password, data);
                        await destinationStream.WriteAsync(encryptedData, 0, encryptedData.Length);
                    }
                }
                try
                {
                    await syncFilePlain.DeleteAsync();
                }
                catch (Exception ex)
                {
                    _loggingService.LogException("Sync - CreateSyncFiles - syncFilePlain.DeleteAsync()", ex);
                }

                // copy syncFileEncrypted at target path
                await syncFileEncrypted.CopyAndReplaceAsync(syncDestFile);
                // Success is reported only when the copied destination is not empty.
                if (showFeedback && await CheckValidFileSize(syncDestFile))
                {
                    _toastService.Show(Resources.BackupSuccessfull);
                }
            }
        }

        return syncFileEncrypted;
    }

    private static void GetSyncFilename(bool anonymize, out string syncFilename, out string syncFilenamePlain)
    {
        // Produces, for example, "teacherstudio-sync-20240131___k3j2h1xq.tssync" and
        // "teacherstudio-sync-20240131___k3j2h1xqplain.tssync". The random part keeps parallel
        // runs from clashing, and "___" lets LoadBackup find the date.
        var baseSyncFilename = "teacherstudio-sync-" + DateTime.Today.ToString("yyyyMMdd") + "___" +
                               Path.GetRandomFileName().Replace(".", "");
        syncFilename = baseSyncFilename;
        if (anonymize)
        {
            syncFilename += "_" + Resources.Anonymized;
        }

        syncFilename += ".tssync";
        syncFilenamePlain = baseSyncFilename + "plain.tssync";
    }

    private async Task<IStorageFileWrapper> PrepareSyncFileWithFriendlyName(string name)
    {
        IStorageFolderWrapper tempFolder2 = await _storageService.GetTemporaryFolder();
        // A random subfolder lets the file keep the readable subject as its exact name without
        // colliding with other files.
        IStorageFolderWrapper randomFolder = await tempFolder2.CreateFolderAsync(Path.GetRandomFileName());
        string completeName = name + ".tssync";
        return await randomFolder.CreateFileAsync(completeName, CreationCollisionOption.ReplaceExisting);
    }

    public async Task SendSyncFile(bool anonymize)
    {
        await _syncState.StartSync();
        try
        {
            string subject = GetSyncFileSubjectForSharing(anonymize);
            IStorageFileWrapper friendlyNamedTempSyncDestFile = await PrepareSyncFileWithFriendlyName(subject);
            IStorageFileWrapper syncFileEncrypted = await CreateSyncFile(anonymize, true, friendlyNamedTempSyncDestFile);
            await _emailService.Send(
                subject,
                Resources.SendBackupMailBody,
                new[] { syncFileEncrypted });
        }
        finally
        {
            _syncState.FinishSync();
        }
    }

    public async Task ShareSyncFile(bool anonymize)
    {
        // Sharing is ignored while another sync is running. SendSyncFile has no such guard.
        if (_syncState.IsSyncInProgress)
        {
            return;
        }

        await _syncState.StartSync();
        try
        {
            var subject = GetSyncFileSubjectForSharing(anonymize);
            IStorageFileWrapper friendlyNamedTempSyncDestFile = await PrepareSyncFileWithFriendlyName(subject);
            IStorageFileWrapper syncFileEncrypted = await CreateSyncFile(anonymize, true, friendlyNamedTempSyncDestFile);
            await _shareFileService.ShareFile(syncFileEncrypted, subject, Resources.ShareBackupBody);
        }
        finally
        {
            _syncState.FinishSync();
        }
    }

    private string GetSyncFileSubjectForSharing(bool anonymize)
    {
        string subject = "TeacherStudio_Backup" + DateTime.Today.ToString("dd_MM_yyyy");
        if (anonymize)
        {
            subject += " - " + Resources.Anonymized;
        }

        return subject;
    }

    private async Task WriteMetaData(IStorageFolderWrapper folder)
    {
        var metadata = new MetaData
        {
            protocolVersion = 1,
            appVersion = _applicationInfoService.GetApplicationVersion(),
            datamodelVersion = 18,
            deviceName = _applicationInfoService.GetDeviceName(),
            appName = _applicationInfoService.GetAppName(),
            timestamp = DateTime.Now
        };
        string metadataString = JsonConvert.SerializeObject(metadata, BackupSerializerSettings.GetJsonSerializerSettings());
        await folder.WriteTextAsync("metadata", metadataString);
    }

    private async Task<bool> CheckValidFileSize(IStorageFileWrapper destinationFile)
    {
        if (await destinationFile.GetSizeAsync() == 0)
        {
            await _messageBoxService.ShowAsync(Resources.BackupEmpty,
                Resources.BackupFailed);
            return false;
        }

        return true;
    }

    public async Task LoadBackupFrom()
    {
        await _syncState.StartSync();
        try
        {
            IFileOpenPicker openPicker = _fileOpenPickerService.CreateFileOpenPicker();
            openPicker.FileTypeFilters.Add(new FilePickerFileType("TeacherStudio-Backup")
            {
                Patterns = new[] { "*.teacherstudio", "*.tssync" },
                AppleUniformTypeIdentifiers = new[] { "com.drateto.teacherstudio.backup" },
            });
            var parameters = new Dictionary<string, object> { { "sender", GetType().ToString() } };
            IStorageFileWrapper? importFile = await openPicker.PickSingleFileAsync(parameters);
            if (importFile != null)
            {
                if (importFile.IsValid())
                {
                    await using (Stream srcStream = await importFile.OpenStreamForReadAsync())
                    {
                        IStorageFolderWrapper tempFolder2 = await _storageService.GetTemporaryFolder();
                        // The random prefix keeps the original extension at the end, which
                        // LoadBackupFromFile uses to choose the restore path.
                        IStorageFileWrapper destFile = await tempFolder2.CreateFileAsync(Path.GetRandomFileName() + importFile.Name, CreationCollisionOption.ReplaceExisting);
                        await using (Stream destStream = await destFile.OpenStreamForWriteAsync())
                        {
                            var data = new byte[srcStream.Length];
                            await srcStream.ReadAsync(data, 0, (int)srcStream.Length);
                            await destStream.WriteAsync(data);
                            await destStream.FlushAsync();
                            destStream.Dispose();
                            // The restore runs while destStream is already disposed, so the copy
                            // is complete on disk before it is read.
                            await LoadBackupFromFile(destFile);
                        }
                    }
                }
            }
        }
        finally
        {
            _syncState.FinishSync();
        }
    }

    private void HideSyncInProgressDialog()
    {
        _contentDialogService.Cancel();
        _customContentDialogService.Cancel();
    }

    public void ShowSyncInProgressDialog()
    {
        var vm = IoC.GetService<SyncSettingsViewModel>();
        _ = _customContentDialogService.ShowAsync(vm, Resources.SyncInProgressCaption, nameof(Resources
            .SyncInProgressDialogTemplate), string.Empty, null, string.Empty, null, null, null);
    }

    /// <summary>
    ///     Loads the backup from file.
    /// </summary>
    /// <param name="importFile">The import file.</param>
    public async Task LoadBackupFromFile(IStorageFileWrapper? importFile)
    {
        ShowSyncInProgressDialog();
        try
        {
            // The extension decides the format. .tssync is an encrypted zip with metadata, and
            // .teacherstudio is an encrypted raw database. Any other extension is ignored.
            if (importFile.Name.EndsWith(".tssync"))
            {
                await RestoreLocalSyncFile(importFile);
            }

            if (importFile.Name.EndsWith(".teacherstudio"))
            {
                await LoadBackupFile(importFile);
            }
        }
        finally
        {
            HideSyncInProgressDialog();
        }
    }

    private async Task RestoreLocalSyncFile(IStorageFileWrapper storageFile)
    {
        using (IStorageFolderWrapper temporaryFolder = await _storageService.GetTemporaryFolder())
        {
            string filename = "localsync" + Path.GetRandomFileName();
            await storageFile.CopyAsync(temporaryFolder, filename);
            // userConfirmation is true here, so the user must confirm the archive's timestamp and
            // device before anything is imported.
            await Extract(filename, true);
        }
    }

    /// <summary>
    /// The order is decrypt, unzip, check metadata, then import. A failure to decrypt, a version
    /// that is too new, or a "No" from the user returns before the data service is touched.
    /// </summary>
    public async Task Extract(string syncFilename, bool userConfirmation)
    {
        using (IStorageFolderWrapper temporaryFolder = await _storageService.GetTemporaryFolder())
        {
            IStorageFolderWrapper unsyncFolder =
                await temporaryFolder.CreateFolderAsync("unsyncFolder" + Path.GetRandomFileName());
            using (IStorageFileWrapper syncFile = await temporaryFolder.GetFileAsync(syncFilename))
            {
                using (IStorageFileWrapper unsyncFile = await temporaryFolder.CreateFileAsync("unsync" + Path.GetRandomFileName(), CreationCollisionOption.ReplaceExisting))
                {
                    // zuerst entschlüsseln, dann dearchivieren
                    _syncState.SetSyncStep(Resources.SyncStepDecryptData);
                    if (!await DecryptBackup(syncFile, unsyncFile))
                    {
                        return; //->aborted
                    }

                    _syncState.SetSyncStep(Resources.SyncStepDecompressData);
                    await unsyncFile.UnzipToFolder(unsyncFolder);
                    _syncState.SetSyncStep(Resources.SyncStepVerifyData);
                    (bool checkSuccess, MetaData metaData) = await ImportCheckMetadata(unsyncFolder, userConfirmation);
                    if (!checkSuccess)
                    {
                        return; //->aborted
                    }

                    try
                    {
                        await unsyncFile.DeleteAsync();
                    }
                    catch (Exception ex)
                    {
                        _loggingService.LogException("Sync - Download - unsyncFile.DeleteAsync()", ex);
                    }

                    _syncState.SetSyncStep(Resources.SyncStepImportData);
                    // LastSyncDate and FileRestore are updated only when the data service reports
                    // success.
                    if (await _dataService.RestoreFromSyncFolder(unsyncFolder, metaData))
                    {
                        _settingsService.LastSyncDate = DateTime.UtcNow;
                        _syncState.FileRestore();
                    }
                }
            }
        }
    }

    private async Task<bool> DecryptBackup(IStorageFileWrapper syncFile, IStorageFileWrapper unsyncFile)
    {
        using (Stream sourceStream = await syncFile.OpenStreamForReadAsync())
        {
            using (Stream destinationStream = await unsyncFile.OpenStreamForWriteAsync())
            {
                byte[] data = new byte[sourceStream.Length];
                await sourceStream.ReadAsync(data, 0, (int)sourceStream.Length);

                byte[] decryptedData = null;
                try
                {
                    string password = _encryptionService.Decrypt(_settingsService.Id, _settingsService.SyncPassword);
                    // An empty password is turned into an error and handled like any other
                    // decryption failure.
                    if (string.IsNullOrEmpty(password))
                    {
                        throw new DecryptionException(new NotSupportedException("Import: Empty legacy password"));
                    }

                    decryptedData = _encryptionService.Decrypt(password, data);
                }
                catch (Exception)
                {
                    await _messageBoxService.ShowAsync(
                        Resources.RestoreSyncDecryptionNotPossibleMessage,
                        Resources.RestoreSyncDecryptionNotPossibleCaption);
                    return false; //->aborted
                }

                await destinationStream.WriteAsync(decryptedData, 0, decryptedData.Length);
            }
        }

        return true;
    }

    private async Task<(bool success, MetaData metaData)> ImportCheckMetadata(IStorageFolderWrapper unsyncFolder,
        bool userConfirmation)
    {
        var encoding = _apiContractService.GetSupportedEncoding();
        IStorageFileWrapper? metadataFile = await unsyncFolder.GetFileAsync("metadata");
        string metadataFileContent = await metadataFile.GetString(encoding);
        MetaData? metadata = JsonConvert.DeserializeObject<MetaData>(metadataFileContent, BackupSerializerSettings.GetJsonSerializerSettings());
        // Archives from a newer protocol or data model are refused. Older or equal versions are
        // passed on to the data service with their metadata.
        if (metadata.protocolVersion > 1)
        {
            await _messageBoxService.ShowAsync(Resources.RestoreSyncNotPossibleWrongProtocolVersionMessage,
                Resources.
                    RestoreSyncNotPossibleWrongProtocolVersionCaption);
            return (false, null);
        }

        if (metadata.datamodelVersion > 18)
        {
            await _messageBoxService.ShowAsync(Resources.RestoreSyncNotPossibleWrongDataModelVersionMessage,
                Resources.
                    RestoreSyncNotPossibleWrongDataModelVersionCaption);
            return (false, null);
        }

        if (userConfirmation && await _messageBoxService.ShowAsync(
                string.Format(Resources.SyncFileConfirmationMessage,
                              metadata.timestamp.ToDayString(false) + " " + metadata.timestamp.Year + " " + metadata.timestamp.TimeOfDay.ToString("hh\\:mm")),
                    string.Format(Resources.SyncFileConfirmationTitle, metadata.deviceName),
                MessagingButtons.YesNo) == MessagingResult.No)
        {
            return (false, null);
        }

        return (true, metadata);
    }

    /// <summary>
    ///     Loads the backup file.
    /// </summary>
    /// <param name="importFile">a legacy backup file</param>
    private async Task<bool> LoadBackupFile(IStorageFileWrapper? importFile)
    {
        if (importFile == null)
        {
            return false;
        }

        string securityCopy = "seccopy_" + Path.GetRandomFileName();
        
        try
        {
            DateTime lastWriteTime = await importFile.GetLastWriteTime();
            // sicherheitshalber noch einmal nachfragen
            if (await _messageBoxService.ShowAsync(
                    string.Format(Resources.SyncFileConfirmationMessage,
                                 lastWriteTime.ToDayString(false) + " " + lastWriteTime.TimeOfDay.ToString("hh\\:mm")),
                        Resources.ImportExportSettingsRestoreTitle,
                    MessagingButtons.YesNo) == MessagingResult.No)
            {
                return false; //->aborted
            }

            // BackupDbFile reopens the connection, so it is closed again before the database file
            // is overwritten.
            await BackupDbFile(BackupReason.Restore, false);
            await Task.Delay(1000);
            await _dataService.CloseConnection();

            using (IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder())
            {
                using (IStorageFileWrapper dbFile = await localFolder.GetFileAsync(_dataService.DBName))
                {
                    //Sicherungskopie erstellen
                    await dbFile.CopyAsync(localFolder, securityCopy);

                    _syncState.SetSyncStep(Resources.SyncStepDecryptData);
                    using (Stream sourceStream = await importFile.OpenStreamForReadAsync())
                    {
                        using (Stream destinationStream = await dbFile.OpenStreamForWriteAsync())
                        {
                            var data = new byte[sourceStream.Length];
                            await sourceStream.ReadAsync(data, 0, (int)sourceStream.Length);
                            byte[] decryptedData = null;
                            try
                            {
                                string password = _encryptionService.Decrypt(_settingsService.Id, _settingsService.SyncPassword);
                                if (string.IsNullOrEmpty(password))
                                {
                                    throw new NotSupportedException("LoadBackupFile: Empty legacy password");
                                }

                                decryptedData = _encryptionService.Decrypt(password, data);
                            }
                            catch (Exception e)
                            {
                                // A decryption failure or a missing password ends the restore with
                                // a message. Any other error is rethrown to the outer handler,
                                // which shows it and reopens the connection.
                                if (e is DecryptionException || e is CryptographicException || string.IsNullOrEmpty(_settingsService.SyncPassword))
                                {
                                    await _messageBoxService.ShowAsync(
                                        Resources.
                                            RestoreBackupDecryptionNotPossibleMessage,
                                        Resources
                                            .
                                            RestoreBackupDecryptionNotPossibleCaption);
                                    // Opening the write stream has emptied the database file, so
                                    // the security copy is put back first.
                                    destinationStream.Dispose();
                                    await (await localFolder.GetFileAsync(securityCopy)).CopyAndReplaceAsync(dbFile);
                                    // reopen the database...maybe we need it in the future
                                    await _dataService.OpenConnection();
                                    _syncState.DecryptionFailed();
                                    return false; //->aborted
                                }

                                throw;
                            }

                            _syncState.SetSyncStep(Resources.SyncStepImportData);
                            await destinationStream.WriteAsync(decryptedData, 0, decryptedData.Length);
                            await destinationStream.FlushAsync();
                            destinationStream.Dispose();
                            await sourceStream.FlushAsync();
                            sourceStream.Dispose();
                        }
                    }
                }
            }

            await _dataService.OpenConnection();
            try
            {
                await _dataService.LoadInMemory();
                _syncState.FileRestore();
            }
            catch (Exception e)
            {
                await _dataService.CloseConnection();
                using (IStorageFolderWrapper localFolder = await _storageService.GetLocalFolder())
                {
                    using (IStorageFileWrapper dbFile = await localFolder.GetFileAsync(_dataService.DBName))
                    {
                        using (IStorageFileWrapper? secFile = await localFolder.GetFileAsync(securityCopy))
                        {
                            // The security copy is put back and then deleted. On the success path
                            // it is never deleted and stays in the local folder.
                            await secFile.CopyAndReplaceAsync(dbFile);
                            await secFile.DeleteAsync();
                        }
                    }
                }

                await _dataService.OpenConnection();
                await _dataService.LoadInMemory();
                await _messageBoxService.ShowAsync(e.Message, Resources.RestoreFailed);
                return false; //->aborted
            }

            // The restored file may have an older schema, so its version is detected and the
            // database is upgraded before the final load.
            int? datamodelVersion = _dataService.DetermineDataModelVersion();
            await _dataService.UpdateDB(null, true, datamodelVersion);
            await _dataService.LoadInMemory();
        }

        catch (Exception ex)
        {
            await _messageBoxService.ShowAsync(ex.Message, Resources.RestoreFailed);
            //reopen the database...maybe we need it in the future
            await _dataService.OpenConnection();
        }

        // Returns true also after errors caught by the outer handler, so true only means the user
        // did not decline or fail decryption.
        return true;
    }
}
