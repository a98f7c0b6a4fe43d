using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Newtonsoft.Json.Linq;

namespace TeacherStudio.Core.Services
{
    /// <summary>
    /// Coordinates sign-in, upload, download and the newer-online-copy check against whichever
    /// cloud provider the settings select. Sync files live under SyncPath and are named
    /// "teacherstudio-sync-" + date + ".tssync", so one file exists per day.
    /// </summary>
    public class SyncService : ISyncService
    {
        private const string SyncPath = "TeacherStudio/Sync";
        private readonly ISyncState _syncState;
        private readonly ITeacherStudioSettingsService _settingsService;
        private readonly IEncryptionService _encryptionService;
        private readonly IWebDavService _webDavService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly INetworkService _networkService;
        private readonly ILoggingService _loggingService;
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly IContentDialogService _contentDialogService;
        private readonly IContentDialogService _customContentDialogService;
        private readonly IBackupService _backupService;
        private readonly IPlatformService _platformService;
        private readonly IDataService _dataService;
        private readonly IToastService _toastService;
        private readonly IOauthLoginService _oauthLoginService;
        private readonly IMicrosoftLiveService _microsoftLiveService;
        private readonly IGoogleDriveService _googleDriveService;
        private readonly INewGoogleDriveService _newGoogleDriveService;
        private CancellationTokenSource _cancellationTokenSource;

        private List<ICloudProvider> _cloudProviders;

        public SyncService(
            ISyncState syncState,
            ITeacherStudioSettingsService settingsService,
            IEncryptionService encryptionService,
            IWebDavService webDavService,
            IMessageBoxService messageBoxService,
            TokenHelper tokenHelper,
            INetworkService networkService,
            ILoggingService loggingService,
            IRequestScopeFactory requestScopeFactory,
            IContentDialogService contentDialogService,
            IContentDialogService customContentDialogService,
            IBackupService backupService,
            IPlatformService platformService,
            IDataService dataService,
            IToastService toastService,
            IOauthLoginService oauthLoginService,
            IMicrosoftLiveService microsoftLiveService,
            IGoogleDriveService googleDriveService,
            INewGoogleDriveService newGoogleDriveService)
        {
            _syncState = syncState;
            _settingsService = settingsService;
            _encryptionService = encryptionService;
            _webDavService = webDavService;
            _messageBoxService = messageBoxService;
            _networkService = networkService;
            _loggingService = loggingService;
            _requestScopeFactory = requestScopeFactory;
            _cancellationTokenSource = new CancellationTokenSource();
            _contentDialogService = contentDialogService;
            _customContentDialogService = customContentDialogService;
            _backupService = backupService;
            _platformService = platformService;
            _dataService = dataService;
            _toastService = toastService;
            _oauthLoginService = oauthLoginService;
            _microsoftLiveService = microsoftLiveService;
            _googleDriveService = googleDriveService;
            _newGoogleDriveService = newGoogleDriveService;
        }

        public List<ICloudProvider> GetCloudProviders()
        {
            // The list is built on first use and then reused, so every caller sees the same
            // provider instances in the same order.
            if (_cloudProviders == null)
            {
                _cloudProviders = new List<ICloudProvider>
                {
                    _microsoftLiveService,
                    _googleDriveService,
                    _newGoogleDriveService,
                    _webDavService
                };
            }

            return _cloudProviders;
        }

        public ICloudProvider GetSelectedCloudProvider()
        {
            // Single throws if no provider, or more than one, matches the stored CloudProvider
            // number. The enum values of the four providers must therefore stay distinct and match
            // what settings store.
            return GetCloudProviders().Single(cp => ((int)cp.CloudProvider) == _settingsService.CloudProvider);
        }

        public async Task<WebDavLoginResult> PerformSilentWebDavLogin()
        {
            var serverUrl = _settingsService.WebDavServerUrl;
            // With DontSaveCredentials set, the credentials are read from the in-memory settings
            // instead of the persisted ones. The same switch decides where PerformWebDavLogin
            // writes them.
            var username = _settingsService.DontSaveCredentials
                ? _settingsService.WebDavInMemoryUsername
                : _settingsService.WebDavUsername;
            var encryptedPassword = _settingsService.DontSaveCredentials
                ? _settingsService.WebDavInMemoryPassword
                : _settingsService.WebDavPassword;

            // Missing URL, user or password means a silent login is impossible. The empty message
            // tells callers not to show an error.
            if (string.IsNullOrEmpty(serverUrl) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(encryptedPassword))
            {
                return new WebDavLoginResult(false, "");
            }

            // The password is stored encrypted under the settings Id. Decrypt and Encrypt in
            // PerformWebDavLogin must use the same Id.
            var password = _encryptionService.Decrypt(_settingsService.Id, encryptedPassword);
            var loginResult = await _webDavService.PerformWebDavLogin(serverUrl, username, password, _settingsService.IgnoreWebDavCertificateErrors);
            if (loginResult.IsSuccessfull)
            {
                _syncState.SignInSuccessful(OAuthLoginCause.None);
            }
            return loginResult;
        }

        private async Task HandleWebDavLogin(WebDavLoginResult loginResult, bool silent)
        {
            // Errors are only shown to the user when the login was interactive. Silent failures
            // fall through so LoadSignInState can fall back to the dialog.
            if (!loginResult.IsSuccessfull && silent == false)
            {
                string errorMessage = string.Empty;
                // A 404 is treated as signed in. The server answered, and the sync folder may
                // simply not exist yet, since uploads create it.
                if (loginResult.ErrorMessage.Contains("404"))
                {
                    _syncState.SignInSuccessful(OAuthLoginCause.None);
                    return;
                }

                if (loginResult.ErrorMessage.Contains("401"))
                {
                    errorMessage = Resources.WrongPasswordMessage;
                }
                else if (loginResult.ErrorMessage.ToLowerInvariant().Contains("invalid uri"))
                {
                    errorMessage = string.Format(Resources.InvalidUrl, _settingsService.WebDavServerUrl);
                }
                else
                {
                    errorMessage = loginResult.ErrorMessage;
                }

                await _messageBoxService.ShowAsync(errorMessage, Resources.SyncLoginFailed);
            }

            if (loginResult.IsSuccessfull)
            {
                _syncState.SignInSuccessful(OAuthLoginCause.None);
            }
        }

        public async Task Login(ICloudDriveService cloudService, OAuthLoginCause cause)
        {
            if (_networkService.IsNetworkAvailable() == false)
            {
                await _messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
                return;
            }

            if (cloudService.IsOAuth)
            {
                // Every provider that is not OAuth is handled by the WebDAV dialog, so a new
                // non-OAuth provider would land there too.
                await _oauthLoginService.Login(cloudService as IOAuthService, cause);
            }
            else
            {
                await PerformWebDavLogin();
            }
        }

        private async Task PerformWebDavLogin()
        {
            var model = _requestScopeFactory.CreateWebDavLogin();
            model.ServerUrl = _settingsService.WebDavServerUrl;
            model.Username = _settingsService.DontSaveCredentials
                ? _settingsService.WebDavInMemoryUsername
                : _settingsService.WebDavUsername;
            // The dialog's confirm command performs the login itself. Its outcome is read back
            // from model.LoginResult after the dialog closes.
            var result = await _contentDialogService.ShowAsync(model, Resources.WebDavAccount, "WebDavLoginTemplate", Resources.Login, model.ConfirmWebDavLoginCommand, Resources.Cancel);
            if (result == DialogResult.Primary)
            {
                _settingsService.WebDavServerUrl = model.ServerUrl;
                if (_settingsService.DontSaveCredentials)
                {
                    _settingsService.WebDavInMemoryUsername = model.Username;
                    _settingsService.WebDavInMemoryPassword = _encryptionService.Encrypt(_settingsService.Id, model.Password);
                }
                else
                {
                    _settingsService.WebDavUsername = model.Username;
                    _settingsService.WebDavPassword = _encryptionService.Encrypt(_settingsService.Id, model.Password);
                }

                await HandleWebDavLogin(model.LoginResult, false);
            }
        }

        /// <summary>
        /// Tries a silent sign-in first: a stored WebDAV password or an OAuth refresh token. Only
        /// if that leaves the state signed out does it show the interactive login. FinishSignIn
        /// runs even when an exception escapes.
        /// </summary>
        public async Task<bool> LoadSignInState(ICloudDriveService cloudService, OAuthLoginCause cause)
        {
            await _syncState.StartSignIn(cause);
            try
            {
                _syncState.SetSyncStep(Resources.SyncStepCheckLogin);
                if (cloudService is IWebDavService)
                {
                    var result = await PerformSilentWebDavLogin();
                    await HandleWebDavLogin(result, true);
                }
                else
                {
                    if (string.IsNullOrEmpty(_settingsService.RefreshToken) == false)
                    {
                        // We have a refresh token, so we need to get a new access token
                        await _oauthLoginService.RefreshAccessToken(cloudService as IOAuthService, OAuthLoginCause.None);
                    }
                }

                // Login quiet failed, so we need to show the login dialog
                if (_syncState.IsSignedIn == false)
                {
                    await Login(cloudService, cause);
                }

                return _syncState.IsSignedIn;
            }
            finally
            {
                _syncState.FinishSignIn(cause);
            }
        }

        public async Task SignOut(ICloudDriveService cloudService)
        {
            bool result;
            try
            {
                // Microsoft accounts count as logged out without calling PerformLogout. Local
                // credentials are cleared afterwards whatever the logout call returned or threw.
                if (cloudService is IMicrosoftLiveService || await cloudService.PerformLogout())
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }

            // Tokens and passwords are wiped in both saved and in-memory forms. WebDAV usernames
            // are kept so the next login dialog is prefilled.
            _settingsService.RefreshToken = string.Empty;
            _settingsService.CloudUserName = string.Empty;
            _settingsService.WebDavPassword = string.Empty;
            _settingsService.WebDavInMemoryPassword = string.Empty;
            _syncState.SignOutSuccessful(OAuthLoginCause.None);
        }

        private void HideSyncInProgressDialog()
        {
            _contentDialogService.Cancel(false);
            _customContentDialogService.Cancel(false);
        }

        /// <summary>
        /// This is async void so callers can continue while the modal progress dialog stays open.
        /// The dialog is closed through HideSyncInProgressDialog, not by awaiting it.
        /// </summary>
        private async void ShowSyncInProgressDialog()
        {
            var model = IoC.GetService<SyncSettingsViewModel>();
            await _customContentDialogService.ShowAsync(model, Resources.SyncInProgressCaption, "SyncInProgressDialogTemplate", string.Empty, null, string.Empty, null, null, null, "", false);
        }

        /// <summary>
        /// Returns true only after the newest remote file was downloaded and handed to the backup
        /// service for extraction. userConfirmation is passed on to Extract. Cancellation and other
        /// errors are reported only when a progress dialog was requested.
        /// </summary>
        public async Task<bool> Download(ICloudDriveService cloudService, bool showProgressDialog, bool userConfirmation)
        {
            try
            {
                await _syncState.StartSync();
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                }
                if (showProgressDialog)
                {
                    ShowSyncInProgressDialog();
                }

                if (await LoadSignInState(cloudService, OAuthLoginCause.None) == false)
                {
                    return false;
                }

                var downloadResult = await PerformDownload(cloudService, showProgressDialog);
                if (downloadResult == null || downloadResult.Item1 == false)
                {
                    return false;
                }

                await _backupService.Extract(downloadResult.Item2, userConfirmation);

                return true;
            }
            catch (Exception exc)
            {
                // FinishSync also runs in the finally block. Calling it here ends the sync state
                // before the error message box is shown.
                _syncState.FinishSync();
                if (showProgressDialog)
                {
                    HideSyncInProgressDialog();
                    // An OperationCanceledException counts as a user cancel only if this service's
                    // token source was actually cancelled. Any other cancellation is logged as a
                    // failure.
                    if (exc is OperationCanceledException && _cancellationTokenSource != null && _cancellationTokenSource.IsCancellationRequested)
                    {
                        await _messageBoxService.ShowAsync(string.Empty, Resources.SyncDownloadCanceledCaption);
                    }
                    else
                    {
                        _loggingService.LogException("Sync - Download" + _syncState.SyncStep, exc);
                        _syncState.LogException();
                        await _messageBoxService.ShowAsync(_syncState.SyncStep + " " + GetAllMessages(exc), Resources.SyncDownloadFailedCaption);
                    }
                }
            }
            finally
            {
                HideSyncInProgressDialog();
                _syncState.FinishSync();
            }

            return false;
        }

        private async Task<Tuple<bool, string>> PerformDownload(ICloudDriveService cloudService, bool showProgressDialog)
        {
            if (cloudService is IWebDavService)
            {
                return await PerformWebDavDownload(showProgressDialog);
            }
            else
            {
                // The download goes to a random local file name, so concurrent or earlier
                // downloads never collide. The name is returned in Item2 for extraction.
                var filename = Path.GetRandomFileName() + "syncdownload";
                try
                {
                    _syncState.SetSyncStep(Resources.SyncStepDetermineFolders);
                    if (_networkService.IsNetworkAvailable() == false)
                    {
                        if (showProgressDialog)
                        {
                            await _messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
                        }

                        return new Tuple<bool, string>(false, string.Empty);
                    }

                    // Ensure we have an access token
                    await _oauthLoginService.RefreshAccessToken(cloudService as IOAuthService, OAuthLoginCause.None);

                    var syncFolder = await cloudService.GetFolder(SyncPath);
                    if (syncFolder == null)
                    {
                        if (showProgressDialog)
                        {
                            await _messageBoxService.ShowAsync(Resources.SyncErrorNoDataMessage, Resources.SyncDownloadFailedCaption);
                        }

                        return new Tuple<bool, string>(false, string.Empty);
                    }

                    _syncState.SetSyncStep(Resources.SyncStepDetermineFiles);
                    // The newest file is selected by the ".tssync" extension and the
                    // "teacherstudio-sync-" prefix, which matches the names produced on upload.
                    var getNewestFile = await cloudService.GetNewestFile(syncFolder["id"].ToString(), ".tssync", "teacherstudio-sync-");
                    if (getNewestFile.Item1 == false)
                    {
                        if (showProgressDialog)
                        {
                            await _messageBoxService.ShowAsync(Resources.SyncErrorNoDataMessage, Resources.SyncDownloadFailedCaption);
                        }

                        return new Tuple<bool, string>(false, string.Empty);
                    }

                    var file = getNewestFile.Item2;
                    _syncState.SetSyncStep(Resources.SyncStepDownload);
                    await cloudService.DownloadFile(StorageFolderType.LocalDevice, file["id"].ToString(), filename, _cancellationTokenSource);

                    // LastSyncDate is set in UTC, so later HasNewerFile comparisons are made
                    // against the time of this download.
                    _settingsService.LastSyncDate = DateTime.UtcNow;
                }
                catch (Exception exc)
                {
                    if (showProgressDialog)
                    {
                        if (exc is OperationCanceledException && _cancellationTokenSource != null && _cancellationTokenSource.IsCancellationRequested)
                        {
                            await _messageBoxService.ShowAsync(string.Empty, Resources.SyncDownloadCanceledCaption);
                        }
                        else
                        {
                            _loggingService.LogException("Sync - PerformDownload " + _syncState.SyncStep, exc);
                            _syncState.LogException();
                            await _messageBoxService.ShowAsync(_syncState.SyncStep + " " + GetAllMessages(exc), Resources.SyncDownloadFailedCaption);
                        }
                    }

                    return new Tuple<bool, string>(false, string.Empty);
                }

                return new Tuple<bool, string>(true, filename);
            }
        }

        /// <summary>
        /// Joins the exception message with all inner exception messages, one per line. Each nested
        /// level is indented by one more space than the level above it, so the outermost inner
        /// message has none. An exception with two inner exceptions gives three lines.
        /// </summary>
        public string GetAllMessages(Exception e, int level = 0)
        {
            var result = e.Message;
            if (e.InnerException != null)
            {
                result += "\n";
                for (int i = 0; i < level; i++)
                {
                    result += " ";
                }

                result += GetAllMessages(e.InnerException, level + 1);
            }

            return result;
        }

        private async Task<Tuple<bool, string>> PerformWebDavDownload(bool showProgressDialog)
        {
            var filename = Path.GetRandomFileName() + "syncdownload";
            try
            {
                _syncState.SetSyncStep(Resources.SyncStepDetermineFolders);
                if (_networkService.IsNetworkAvailable() == false)
                {
                    if (showProgressDialog)
                    {
                        await _messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
                    }

                    return new Tuple<bool, string>(false, string.Empty);
                }

                var checkBackupFolderUri = await _webDavService.ExistsAsync(SyncPath);
                if (checkBackupFolderUri == false)
                {
                    if (showProgressDialog)
                    {
                        await _messageBoxService.ShowAsync(Resources.SyncErrorNoDataMessage, Resources.SyncDownloadFailedCaption);
                    }

                    return new Tuple<bool, string>(false, string.Empty);
                }

                _syncState.SetSyncStep(Resources.SyncStepDetermineFiles);
                var getNewestFile = await _webDavService.GetNewestFile(SyncPath, ".tssync", "teacherstudio-sync-");
                if (getNewestFile.Item1 == false)
                {
                    if (showProgressDialog)
                    {
                        await _messageBoxService.ShowAsync(Resources.SyncErrorNoDataMessage, Resources.SyncDownloadFailedCaption);
                    }

                    return new Tuple<bool, string>(false, string.Empty);
                }

                var webDavFilePath = getNewestFile.Item2;
                _syncState.SetSyncStep(Resources.SyncStepDownload);
                await _webDavService.DownloadFile(StorageFolderType.LocalDevice, SyncPath, webDavFilePath, filename, _cancellationTokenSource);
                _settingsService.LastSyncDate = DateTime.UtcNow;
            }
            catch (Exception exc)
            {
                if (showProgressDialog)
                {
                    if (exc is OperationCanceledException && _cancellationTokenSource != null && _cancellationTokenSource.IsCancellationRequested)
                    {
                        await _messageBoxService.ShowAsync(string.Empty, Resources.SyncDownloadCanceledCaption);
                    }
                    else
                    {
                        _loggingService.LogException("Sync - PerformDownload " + _syncState.SyncStep, exc);
                        _syncState.LogException();
                        // A 405 response from the server is shown as a no-access message instead
                        // of the raw exception text.
                        if (exc.Message.Contains("405"))
                        {
                            await _messageBoxService.ShowAsync(_syncState.SyncStep + "\n\n" + Resources.WebDavNoAccess, Resources.SyncDownloadFailedCaption);
                        }
                        else
                        {
                            await _messageBoxService.ShowAsync(_syncState.SyncStep + "\n\n" + GetAllMessages(exc), Resources.SyncDownloadFailedCaption);
                        }
                    }
                }

                return new Tuple<bool, string>(false, string.Empty);
            }

            return new Tuple<bool, string>(true, filename);
        }

        /// <summary>
        /// Runs only when either the newer-backup check or auto sync is enabled, and only with a
        /// stored credential. All errors are swallowed because this is a background check that
        /// should never interrupt the user.
        /// </summary>
        public async Task CheckForNewerOnlineBackup()
        {
            try
            {
                await _syncState.StartSync();
                if (_settingsService.CheckForNewerOnlineBackup == false && _settingsService.IsAutoSyncActive == false)
                {
                    return;
                }

                if (_networkService.IsNetworkAvailable())
                {
                    try
                    {
                        var cloudService = GetSelectedCloudProvider() as ICloudDriveService;
                        if (cloudService is IWebDavService)
                        {
                            // Only the persisted WebDAV password is checked, so credentials held
                            // in memory alone do not start a background check.
                            if (string.IsNullOrEmpty(_settingsService.WebDavPassword) == false)
                            {
                                await CheckForNewerOnlineBackupViaWebDav(cloudService);
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(_settingsService.RefreshToken) == false)
                            {
                                await CheckForNewerOnlineBackupViaCloudApi(cloudService);
                            }
                        }
                    }
                    finally
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _syncState.FinishSync();
            }
        }

        private async Task CheckForNewerOnlineBackupViaCloudApi(ICloudDriveService cloudService)
        {
            // Ensure we have an access token
            await _oauthLoginService.RefreshAccessToken(cloudService as IOAuthService, OAuthLoginCause.None);

            // Check if we have a newer sync file online
            var syncFolder = await cloudService.CreateFolder(SyncPath);

            // Check first, if there is a file in the current date (ccyymmdd), because backups will happen only once a day
            var fileInCurrentDateResult = await cloudService.HasNewerFile("teacherstudio-sync-" + DateTime.Today.ToString("yyyyMMdd") + ".tssync", syncFolder["id"].ToString(), _settingsService.LastSyncDate);

            // No file found in current date, so check if there is a newer file
            if (fileInCurrentDateResult.Item1 == false)
            {
                // If no file exists for today, any sync file newer than LastSyncDate is accepted.
                fileInCurrentDateResult = await cloudService.HasNewerFile(syncFolder["id"].ToString(), ".tssync", _settingsService.LastSyncDate, "teacherstudio-sync-");
            }

            await UpdateCheckForNewerOnlineBackupNotification(cloudService, fileInCurrentDateResult);
        }

        private async Task CheckForNewerOnlineBackupViaWebDav(ICloudDriveService cloudService)
        {
            var loginResult = await PerformSilentWebDavLogin();
            if (loginResult.IsSuccessfull)
            {
                _syncState.SignInSuccessful(OAuthLoginCause.None);
            }
            else
            {
                return;
            }

            // Check if we have a newer sync file online 
            await _webDavService.CreateFolder(SyncPath);

            // Check first, if there is a file for the current date (ccyymmdd), because backups will happen only once a day
            var fileInCurrentDateResult = await _webDavService.HasNewerFile("teacherstudio-sync-" + DateTime.Today.ToString("yyyyMMdd") + ".tssync", SyncPath, _settingsService.LastSyncDate);

            // Unlike the cloud API path, WebDAV only considers today's file and does not fall back
            // to older dates.
            if (fileInCurrentDateResult.Item1 == false)
            {
                return;
            }
            await UpdateCheckForNewerOnlineBackupNotification(cloudService, fileInCurrentDateResult);
        }

        /// <summary>
        /// The tuple holds: whether a matching file exists, whether it is newer than the last sync,
        /// and its timestamp.
        /// </summary>
        private async Task UpdateCheckForNewerOnlineBackupNotification(ICloudDriveService cloudService, (bool, bool, DateTime?) existingFile)
        {
            if (existingFile.Item2) // Is there a newer file online, that we should download?
            {
                if (_settingsService.IsAutoSyncActive) // If we have autosync active, we should start downloading now
                {
                    // Auto sync downloads right away without asking the user for confirmation. Any
                    // open dialog is closed first so the download can show its own progress
                    // dialog.
                    HideSyncInProgressDialog();
                    await Download(cloudService, true, false);
                }
                else
                {
                    var messageStringOnline = _platformService.IsXF ? Resources.SyncNewerFilesOnlineMessageXF : Resources.SyncNewerFilesOnlineMessage;
                    // The timestamp is converted to local time for display. If it is missing, the
                    // placeholder is filled with an empty string.
                    var message = string.Format(messageStringOnline, existingFile.Item3?.ToLocalTime().ToString());

                    _toastService.Show(Resources.SyncNewerFilesOnlineCaption, message, ToastDuration.Long, () =>
                    {
                        IoC.GetService<ShellSyncSettingsViewModel>().DownloadCommand.Execute(null);
                    });
                }
            }
        }

        public async Task<bool> Upload(ICloudDriveService cloudService, bool showProgressDialog)
        {
            try
            {
                await _syncState.StartSync();
                if (_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                }
                if (showProgressDialog)
                {
                    ShowSyncInProgressDialog();
                }

                if (await LoadSignInState(cloudService, OAuthLoginCause.None) == false)
                {
                    return false;
                }

                if (cloudService is IWebDavService)
                {
                    // The WebDAV upload starts and finishes the sync state and the progress dialog
                    // again itself, inside this method's own start and finish.
                    return await PerformWebDavUpload(cloudService, showProgressDialog);
                }
                else
                {
                    using (var syncFile = await _backupService.CreateSyncFile(false, false))
                    {
                        if (syncFile == null)
                        {
                            await _messageBoxService.ShowAsync(Resources.SyncErrorNoSyncFileCreated, Resources.SyncUploadFailedCaption);
                            return false;
                        }

                        if (_networkService.IsNetworkAvailable() == false)
                        {
                            if (showProgressDialog)
                            {
                                await _messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
                            }

                            return false;
                        }

                        await _oauthLoginService.RefreshAccessToken(cloudService as IOAuthService, OAuthLoginCause.None);

                        _syncState.SetSyncStep(Resources.SyncStepCheckAvailableSpace);
                        var spaceLeft = await cloudService.GetQuotaBytesLeft();
                        // The file size is doubled before comparing it with the quota, so an
                        // upload is refused unless the cloud has at least twice the sync file's
                        // size free. For example, a 40 MB sync file needs 80 MB left.
                        var fileSizeInBytes = (await syncFile.GetSizeAsync()) * 2;
                        if (spaceLeft < fileSizeInBytes)
                        {
                            var fileSize = StringExtensions.ToFileSize(spaceLeft);
                            await _messageBoxService.ShowAsync(string.Format(Resources.NotEnoughAvailableCloudSpaceDescription, fileSize), Resources.NotEnoughAvailableCloudSpace);
                            return false;
                        }

                        _syncState.SetSyncStep(Resources.SyncStepCheckOrCreateFolders);
                        var syncFolder = await cloudService.CreateFolder(SyncPath);
                        _syncState.SetSyncStep(Resources.SyncStepCheckExistingFiles);
                        var realFilename = syncFile.Name.LastSeparatedPart('/');
                        // The local sync file name carries a "___" separator. Everything before it
                        // becomes the remote name, so the same day's uploads target the same
                        // remote file. If the name has no "___", IndexOf returns -1 and Substring
                        // throws, which ends up in the outer catch.
                        var uploadedFilename = realFilename.Substring(0, realFilename.IndexOf("___")) + ".tssync";
                        // Item2 is true when the remote file is newer than LastSyncDate. That
                        // means another device uploaded since this one last synced, so overwriting
                        // it would lose that data.
                        var getNewerFile = await cloudService.HasNewerFile(uploadedFilename, syncFolder["id"].ToString(), _settingsService.LastSyncDate);
                        if (getNewerFile.Item2)
                        {
                            String messageString = Resources.SyncUploadOverwriteConfirmationMessage;
                            if (showProgressDialog)
                            {
                                var message = string.Format(messageString, getNewerFile.Item3?.ToLocalTime().ToString());
                                if (await _messageBoxService.ShowAsync(message, Resources.SyncUploadOverwriteConfirmationCaption, MessagingButtons.YesNo) == MessagingResult.No)
                                {
                                    await _messageBoxService.ShowAsync(Resources.SyncUploadCanceledCaption, Resources.SyncUploadCanceledCaption);
                                    // Both dialog services are cancelled so the progress dialog
                                    // closes immediately after the refusal.
                                    _contentDialogService.Cancel(false);
                                    _customContentDialogService.Cancel(false);
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }

                        _syncState.SetSyncStep(Resources.SyncStepUpload);
                        var response = await cloudService.UploadFile(uploadedFilename, syncFile, syncFolder["id"].ToString(), _cancellationTokenSource);
                        // LastSyncDate only advances when the provider returns a non-empty
                        // response. Otherwise the next overwrite check still compares against the
                        // older date.
                        if (string.IsNullOrEmpty(response) == false)
                        {
                            _settingsService.LastSyncDate = DateTime.UtcNow;
                        }

                        if (showProgressDialog)
                        {
                            _toastService.Show(Resources.SyncUploadSuccessfulCaption, Resources.SyncUploadSuccessfulMessage);
                        }

                        // Removing the temporary sync file is best effort. A failure here is
                        // logged but does not turn a completed upload into a failure.
                        try
                        {
                            await syncFile.DeleteAsync();
                        }
                        catch (Exception exc)
                        {
                            _loggingService.LogException($"Sync - Upload {_syncState.SyncStep} {cloudService.ToString()} - syncFile.DeleteAsync()", exc);
                        }

                        return true;
                    }
                }
            }
            catch (Exception exc)
            {
                if (showProgressDialog)
                {
                    if (exc is OperationCanceledException && _cancellationTokenSource != null && _cancellationTokenSource.IsCancellationRequested)
                    {
                        await _messageBoxService.ShowAsync(string.Empty, Resources.SyncUploadCanceledCaption);
                    }
                    else
                    {
                        _loggingService.LogException("Sync - Upload " + _syncState.SyncStep + " " + cloudService.ToString(), exc);
                        _syncState.LogException();
                        await _messageBoxService.ShowAsync(_syncState.SyncStep + " " + exc.Message, Resources.SyncUploadFailedCaption);
                    }
                }
            }
            finally
            {
                _syncState.FinishSync();
                if (showProgressDialog)
                {
                    HideSyncInProgressDialog();
                }
            }

            return false;
        }

        private async Task<bool> PerformWebDavUpload(ICloudDriveService cloudService, bool showProgressDialog)
        {
            try
            {
                await _syncState.StartSync();
                if (showProgressDialog)
                {
                    ShowSyncInProgressDialog();
                }

                using (var syncFile = await _backupService.CreateSyncFile(false, false))
                {
                    if (syncFile == null)
                    {
                        if (showProgressDialog)
                        {
                            await _messageBoxService.ShowAsync(Resources.SyncErrorNoSyncFileCreated, Resources.SyncUploadFailedCaption);
                        }

                        return false;
                    }

                    if (_networkService.IsNetworkAvailable() == false)
                    {
                        if (showProgressDialog)
                        {
                            await _messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
                        }

                        return false;
                    }

                    _syncState.SetSyncStep(Resources.SyncStepCheckOrCreateFolders);
                    var uploadSucceeded = false;
                    try
                    {
                        var folderUri = await _webDavService.CreateFolder(SyncPath);

                        _syncState.SetSyncStep(Resources.SyncStepCheckExistingFiles);
                        var realFilename = syncFile.Name.LastSeparatedPart('/');
                        var uploadedFilename = realFilename.Substring(0, realFilename.IndexOf("___")) + ".tssync";
                        var overwriteCheckResult = await _webDavService.HasNewerFile(uploadedFilename, SyncPath, _settingsService.LastSyncDate);
                        if (overwriteCheckResult.Item2)
                        {
                            String messageString = Resources.SyncUploadOverwriteConfirmationMessage;
                            if (showProgressDialog)
                            {
                                var message = string.Format(messageString, overwriteCheckResult.Item3?.ToLocalTime().ToString());
                                if (await _messageBoxService.ShowAsync(message, Resources.SyncUploadOverwriteConfirmationCaption, MessagingButtons.YesNo) == MessagingResult.No)
                                {
                                    await _messageBoxService.ShowAsync(Resources.SyncUploadCanceledCaption, Resources.SyncUploadCanceledCaption);
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }

                        _syncState.SetSyncStep(Resources.SyncStepUpload);
                        // WebDAV uploads go to the folder URI returned by CreateFolder, not to
                        // SyncPath.
                        uploadSucceeded = await _webDavService.UploadFile(uploadedFilename, syncFile, folderUri, _cancellationTokenSource);
                        if (uploadSucceeded)
                        {
                            _settingsService.LastSyncDate = DateTime.UtcNow;
                            if (showProgressDialog)
                            {
                                _toastService.Show(Resources.SyncUploadSuccessfulCaption, Resources.SyncUploadSuccessfulMessage);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        _loggingService.LogException("Sync - Upload " + _syncState.SyncStep + " " + cloudService.ToString(), exc);
                        if (showProgressDialog)
                        {
                            await _messageBoxService.ShowAsync(exc.Message, Resources.SyncUploadFailedCaption);
                        }
                    }

                    try
                    {
                        await syncFile.DeleteAsync();
                    }
                    catch (Exception exc)
                    {
                        _loggingService.LogException($"Sync - Upload " + _syncState.SyncStep + " " + cloudService.ToString() + " - syncFile.DeleteAsync()", exc);
                    }

                    // The local database is deleted only after an upload that reported success.
                    if (uploadSucceeded && _settingsService.DeleteLocalDataAfterUpload)
                    {
                        await _dataService.DeleteDatabase();
                    }

                    return uploadSucceeded;
                }
            }
            catch (Exception exc)
            {
                if (exc is OperationCanceledException && _cancellationTokenSource != null && _cancellationTokenSource.IsCancellationRequested)
                {
                    await _messageBoxService.ShowAsync(string.Empty, Resources.SyncUploadCanceledCaption);
                }
                else
                {
                    _loggingService.LogException("Sync - Upload " + _syncState.SyncStep + " " + cloudService.ToString(), exc);
                    _syncState.LogException();
                    await _messageBoxService.ShowAsync(_syncState.SyncStep + " " + exc.Message, Resources.SyncUploadFailedCaption);
                }
            }
            finally
            {
                _syncState.FinishSync();
                if (showProgressDialog)
                {
                    HideSyncInProgressDialog();
                }
            }

            return false;
        }

        public void CancelSync()
        {
            _syncState.SetSyncStep(Resources.SyncStepCancel);
            // Cancels the shared token source. Upload and Download replace it with a fresh one
            // when they start after a cancellation.
            _cancellationTokenSource?.Cancel();
        }
    }
}
