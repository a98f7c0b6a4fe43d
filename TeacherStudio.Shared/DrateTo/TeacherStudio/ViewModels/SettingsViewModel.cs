/*
 * Serves as the settings page's navigation entry and gives the view one child view model per
 * settings section. Most sections are built through the request scope factory on their first read
 * and then cached in their field, so later reads return the same instance. The checklists section
 * is rebuilt on every read instead. The shell sync section is built from the sync section, so
 * reading it also creates the sync section if needed. Title, colour and image members return fixed
 * values, and the one command sends a message asking for options to be opened.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Messaging;
using DrateTo.ServiceInterfaces;
using System.Threading;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class SettingsViewModel : ObservableRecipient, INavigationViewModel
    {
        /// <summary>
        /// Builds every section view model; it is set once in the constructor and then used lazily
        /// by the property getters.
        /// </summary>
        private readonly IRequestScopeFactory _requestScopeFactory;

        private OptionsSettingsViewModel _optionsSettings;
        private ImportStudentsSettingsViewModel _importStudentsSettings;
        private SyncSettingsViewModel _syncSettingsViewModel;
        private ShellSyncSettingsViewModel _shellSyncSettingsViewModel;
        private DebugSettingsViewModel _debugSettingsViewModel;
        private ChecklistsSettingsViewModel _checklistsSettingsViewModel;
        private NotificationsSettingsViewModel _notificationsSettings;
        private AboutSettingsViewModel _aboutSettings;
        private LicensingSettingsViewModel _licensingSettings;
        private RelayCommand _showFurtherOptionsCommand;
        private SemaphoreSlim _mutex = new SemaphoreSlim(1);

        public SettingsViewModel(IRequestScopeFactory requestScopeFactory)
        {
            _requestScopeFactory = requestScopeFactory;
        }

        public bool ShowDebugSettings
        {
            get
            {
                return false;
            }
        }

        public AboutSettingsViewModel AboutSettings
        {
            get
            {
                // The factory is called only while the field is still null, and after that the
                // stored instance is returned on each read.
                return _aboutSettings ?? (_aboutSettings = _requestScopeFactory.CreateAboutSettings());
            }
        }

        public OptionsSettingsViewModel OptionsSettings
        {
            get
            {
                return _optionsSettings ?? (_optionsSettings = _requestScopeFactory.CreateOptionsSettings());
            }
        }

        public ImportStudentsSettingsViewModel ImportStudentsSettings
        {
            get
            {
                return _importStudentsSettings ?? (_importStudentsSettings = _requestScopeFactory.CreateImportStudentsSettings());
            }
        }

        public ShellSyncSettingsViewModel ShellSyncSettings
        {
            get
            {
                // Passes the SyncSettings property rather than building a new instance, so this
                // section and SyncSettings share one sync view model. Reading this property first
                // creates that sync view model as a side effect.
                return _shellSyncSettingsViewModel ?? (_shellSyncSettingsViewModel = _requestScopeFactory.CreateShellSyncSettings(SyncSettings));
            }
        }

        public NotificationsSettingsViewModel NotificationsSettings
        {
            get
            {
                return _notificationsSettings ?? (_notificationsSettings = _requestScopeFactory.CreateNotificationsSettings());
            }
        }

        public SyncSettingsViewModel SyncSettings
        {
            get
            {
                return _syncSettingsViewModel ?? (_syncSettingsViewModel = _requestScopeFactory.CreateSyncSettings());
            }
        }

        public DebugSettingsViewModel DebugSettings
        {
            get
            {
                return _debugSettingsViewModel ?? (_debugSettingsViewModel = _requestScopeFactory.CreateDebugSettings());
            }
        }

        public LicensingSettingsViewModel LicensingSettings
        {
            get
            {
                return _licensingSettings ?? (_licensingSettings = _requestScopeFactory.CreateLicensingSettings());
            }
        }

        public ChecklistsSettingsViewModel ChecklistsSettings
        {
            get
            {
                if (_checklistsSettingsViewModel != null)
                {
                    // Deactivating the previous ObservableRecipient unregisters it from the
                    // messenger before the reference is dropped, so replaced instances do not keep
                    // receiving messages.
                    _checklistsSettingsViewModel.IsActive = false;

                    _checklistsSettingsViewModel = null;
                }

                // A fresh checklists view model is created on every read, so each binding or
                // caller that reads this property gets a different instance.
                _checklistsSettingsViewModel = _requestScopeFactory.CreateChecklistsSettings();

                return _checklistsSettingsViewModel;
            }
        }

        public bool IsInDebugMode
        {
            get
            {
                return false;
            }
        }

        public RelayCommand ShowFurtherOptionsCommand
        {
            get
            {
                // Created once and cached. It is built without a can-execute predicate, so the
                // command is always executable.
                return _showFurtherOptionsCommand ?? (_showFurtherOptionsCommand = new RelayCommand(ShowFurtherOptionsCommandExecute));
            }
        }

        public string Title => Resources.Settings;
        public string Subtitle => string.Empty;
        public string Color => "#3B3B3B";
        public string Initials => string.Empty;
        public object ImageSource => null;

        private void ShowFurtherOptionsCommandExecute()
        {
            // Sent through the recipient's Messenger. OptionsType.All is the only options type
            // this class requests.
            Messenger.Send(new OpenOptionsMessage(OptionsType.All));
        }
    }
}
