using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.Services;
using DrateTo.TeacherStudio.ViewModels;

namespace DrateTo.TeacherStudio.Services
{
    /// <summary>
    /// Uploads local changes to the selected cloud drive on a timer, while auto-sync is enabled and
    /// the license is active.
    /// </summary>
    public class AutoSyncService : IAutoSyncService
    {
        //===========
        // Constants
        //===========

        private const int _autoSyncIntervalInSeconds = 30;
        private const string AutoSyncPath = "TeacherStudio/AutoSync";


        //================
        // Services
        //================

        private readonly ITimerService _timerService;
        private readonly ITeacherStudioSettingsService _settingsService;
        private readonly ServiceInterfaces.ISyncService _syncService;
        private readonly IToastService _toastService;
        private readonly ISyncState _syncState;
        private readonly IContentDialogService _contentDialogService;
        /// <summary>
        /// Both dialog services are checked before the in-progress dialog is shown, so it is not
        /// stacked on an open dialog.
        /// </summary>
        private readonly IContentDialogService _customContentDialogService;
        private readonly IBackupService _backupService;


        //===============
        // Private Vars
        //===============

        private IDispatcherTimer _timer;
        private bool _isPaused;
        private bool _syncRequestedInPause;


        //===============
        // Constructors
        //===============

        public AutoSyncService(
            ITimerService timerService,
            ITeacherStudioSettingsService settingsService,
            ServiceInterfaces.ISyncService syncService,
            IToastService toastService,
            ISyncState syncState,
            IContentDialogService contentDialogService,
            IContentDialogService customContentDialogService,
            IBackupService backupService)
        {
            _timerService = timerService;
            _settingsService = settingsService;
            _syncService = syncService;
            _toastService = toastService;
            _syncState = syncState;
            _contentDialogService = contentDialogService;
            _customContentDialogService = customContentDialogService;
            _backupService = backupService;
        }


        //==================
        // Private methods
        //==================

        private bool IsPlusLicenseActive
        {
            // Counts as active only when the machine is activated and the last license error code
            // is zero.
            get { return _settingsService.MachineIsActivated && _settingsService.LastLicenseError == 0; }
        }


        //===================
        // Interface methods
        //===================

        public void Deactivate()
        {
            // Records whether auto-sync was on, so the toast appears only when this call actually
            // turned it off.
            bool disabled = _settingsService.IsAutoSyncActive;
            _settingsService.IsAutoSyncActive = false;
            _settingsService.IsAutoSyncSetup = false;
            if (_timer != null)
            {
                _timer.Stop();
            }
            if (disabled)
            {
                _toastService.Show(Resources.AutomaticSyncDisabled);
            }
            PublishAutoSyncChange();
        }

        /// <summary>
        /// async void: the caller cannot await it or catch its exceptions.
        /// </summary>
        public async void Activate()
        {
            if (_settingsService.IsAutoSyncActive)
            {
                // A lapsed license turns auto-sync off instead of leaving it enabled but idle.
                if (!IsPlusLicenseActive)
                {
                    Deactivate();
                    return;
                }
                bool signedIn = await _syncService.LoadSignInState(_syncService.GetSelectedCloudProvider() as ICloudDriveService);
                if (signedIn)
                {
                    // Perform one immediately on launch
                    AutoSyncTimer_Tick(this, new EventArgs());

                    // A new timer is created on each call, and any earlier timer is not stopped
                    // here, so calling Activate twice can leave two timers ticking.
                    _timer = _timerService.CreateDispatcherTimer();
                    _timer.Interval = TimeSpan.FromSeconds(_autoSyncIntervalInSeconds);
                    _timer.Tick += AutoSyncTimer_Tick;
                    _timer.Start();
                }
                PublishAutoSyncChange();
            }
        }

        public void Pause()
        {
            _isPaused = true;
        }

        /// <summary>
        /// Runs any sync that was skipped while paused, unless a sync is already running.
        /// </summary>
        public void Resume()
        {
            _isPaused = false;
            if (_syncRequestedInPause)
            {
                _syncRequestedInPause = false;
                if (!_syncState.IsSyncInProgress)
                {
                    PerformAutoSync();
                }
            }
        }

        /// <summary>
        /// A tick during a running sync is dropped without being recorded; a tick while paused is
        /// recorded, and Resume then runs it.
        /// </summary>
        private async void AutoSyncTimer_Tick(object sender, object e)
        {
            if (!_syncState.IsSyncInProgress)
            {
                if (_isPaused)
                {
                    _syncRequestedInPause = true;
                }
                else
                {

                    _syncRequestedInPause = false;
                    await PerformAutoSync();
                }
            }
        }

        private async Task PerformAutoSync()
        {
            // Our auto-sync is an upload-only operation. We want to avoid makeing pushy: users WILL be
            // mistakingly thinking this also downloads, but we don't want to suprise users with a
            // download where files are being changed from underneath them.

            // Optimization: see if online backup changed, instead of always uploading new (and bigger each time) backup.
            await _syncService.CheckForNewerOnlineBackup();
            await PerformAutoSyncUpload(false, false);
        }

        public async Task ForceAutoSync() {
            if (_settingsService.IsAutoSyncActive) {
                // Optimization: see if online backup changed, instead of always uploading new (and bigger each time) backup.
                await _syncService.CheckForNewerOnlineBackup();
                await PerformAutoSyncUpload(false, true);
            }
        }

        private async Task PerformAutoSyncUpload(bool showProgressDialog, bool forceNow)
        {
            // Uploads only when local data changed after the last sync. Unless forced, it waits
            // until 30 seconds have passed since the last change. For example, a change at
            // 10:00:00 uploads on the first tick after 10:00:30.
            DateTime utcNow = DateTime.UtcNow;
            // Throttle auto-syncs to 30 seconds after our last changed
            if (_settingsService.LastLocalDataChange > _settingsService.LastSyncDate)
            {
                if (forceNow || utcNow > _settingsService.LastLocalDataChange.AddSeconds(_autoSyncIntervalInSeconds))
                {
                    await _syncService.Upload(_syncService.GetSelectedCloudProvider() as ICloudDriveService, showProgressDialog);
                }
            }
        }

        public async Task EnsureAutoSyncUploadOnClose(bool showUI)
        {
            // While a sync is running, this waits instead of uploading, polling every second until
            // that sync finishes.
            if (_settingsService.IsAutoSyncActive && !_syncState.IsSyncInProgress)
            {
                await _syncService.CheckForNewerOnlineBackup();
                await PerformAutoSyncUpload(showUI, true);
            }
            else
            {
                // This loop has no timeout and ends only when the sync state clears; if auto-sync
                // is off and no sync is running, nothing happens.
                while (_syncState.IsSyncInProgress)
                {
                    if (!_contentDialogService.IsDialogOpen() && !_customContentDialogService.IsDialogOpen())
                    {
                        _backupService.ShowSyncInProgressDialog();
                    }
                    await Task.Delay(1000);
                }
            }
        }

        private void PublishAutoSyncChange()
        {
            UpdateAutoSyncMessage updateAutoSyncMessage = new UpdateAutoSyncMessage
            {
            };
            // The message carries no data; receivers re-read the settings themselves.
            WeakReferenceMessenger.Default.Send(updateAutoSyncMessage);
        }
    }
}
