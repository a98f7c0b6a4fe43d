/*
 * Drives a dialog for choosing where automatic sync keeps its data. It lists the subfolders of a
 * fixed cloud drive path as existing databases and adds one blank entry for naming a new one. The
 * confirm button is enabled according to the current selection. Init must be called with a cloud
 * service first, since loading reads _cloudService. When the user picks an entry, SelectDatabase
 * keeps at most one entry selected and has the primary command re-check CanPrimaryButtonExecute.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class SetupAutoSyncViewModel : ContentDialogViewModelBase
    {
        private readonly IDataService _dataService;
        private ICloudDriveService _cloudService;
        /// <summary>
        /// Cloud drive folder whose subfolders are read as existing databases; it is created if
        /// absent.
        /// </summary>
        private const string AutoSyncPath = "TeacherStudio/AutoSync";
        private string _accessToken;
        private ObservableCollection<SetupAutoSyncDatabaseViewModel> _databases = new ObservableCollection<SetupAutoSyncDatabaseViewModel>();
        private bool _isRunning;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Single backing field for both SetupNewDatabase and ChooseExistingDatabase, so the two
        /// properties always read as opposites.
        /// </summary>
        private bool _setupNewDatabase;

        public SetupAutoSyncViewModel(IDataService dataService)
        {
            _dataService = dataService;
        }

        public void Init(ICloudDriveService cloudService)
        {
            _cloudService = cloudService;

            // Loading is started but not awaited, so Databases fills after Init returns. IsRunning
            // stays true until the list is complete or a cloud call fails.
            LoadDatabases();
        }

        private async Task LoadDatabases()
        {
            IsRunning = true;

            try
            {
                var folder = await _cloudService.GetFolder(AutoSyncPath);
                // A null result means the path does not exist yet; creating it lets the listing
                // below run on an empty folder, giving only the blank entry.
                if (folder == null)
                {
                    folder = await _cloudService.CreateFolder(AutoSyncPath);
                }

                // Each subfolder's name becomes one existing, unselected entry.
                foreach (var database in await _cloudService.GetFolders(folder["id"].ToString()))
                {
                    Databases.Add(new SetupAutoSyncDatabaseViewModel(database["name"].ToString(), false));
                }

                // The blank new entry is appended last and then selected, so the dialog opens
                // ready for naming a new database.
                Databases.Add(new SetupAutoSyncDatabaseViewModel(string.Empty, true));

                Databases.Last().IsSelected = true;
            }
            finally
            {
                // Runs even when a cloud call throws, so the busy state is always cleared.
                IsRunning = false;
            }
        }

        public bool SetupNewDatabase
        {
            get
            {
                return _setupNewDatabase;
            }
            set
            {
                if (SetProperty(ref _setupNewDatabase, value))
                {
                    OnPropertyChanged("ChooseExistingDatabase");
                }
            }
        }

        public bool ChooseExistingDatabase
        {
            get
            {
                return !_setupNewDatabase;
            }
            set
            {
                // The negation is stored, so setting ChooseExistingDatabase to true stores false,
                // and SetupNewDatabase then reads false.
                if (SetProperty(ref _setupNewDatabase, !value))
                {
                    OnPropertyChanged("SetupNewDatabase");
                }
            }
        }

        public SetupAutoSyncDatabaseViewModel SelectedDatabase
        {
            get
            {
                // SingleOrDefault returns null when nothing is selected and throws if more than
                // one entry is selected.
                return Databases.SingleOrDefault(d => d.IsSelected);
            }
        }

        public override string Title
        {
            get
            {
                return Resources.AutomaticSync;
            }
        }

        public override string PrimaryButtonText
        {
            get
            {
                return Resources.AutoSyncSetupConfirm;
            }
        }

        /// <summary>
        /// An existing entry is always accepted. A new entry needs a non-empty name that matches no
        /// existing entry exactly. With existing folders "Math" and "Art", a new name "Math" is
        /// rejected but "math" passes, because == on strings is case-sensitive.
        /// </summary>
        protected override bool CanPrimaryButtonExecute()
        {
            if (SelectedDatabase != null)
            {
                if (SelectedDatabase.IsNew)
                {
                    if (!string.IsNullOrEmpty(SelectedDatabase.Name))
                    {
                        return !(
                            from d in Databases
                            where !d.IsNew
                            select d
                            ).Any(
                                d => d.Name == SelectedDatabase.Name
                            );
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        public override ContentDialogButton DefaultButton
        {
            get
            {
                return ContentDialogButton.Primary;
            }
        }

        public override string SecondaryButtonText
        {
            get
            {
                return Resources.Cancel;
            }
        }

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                SetProperty(ref _isRunning, value);
            }
        }

        public ObservableCollection<SetupAutoSyncDatabaseViewModel> Databases
        {
            get
            {
                return _databases;
            }
            set
            {
                SetProperty(ref _databases, value);
            }
        }

        protected override async void PrimaryButtonCommandExecute()
        {
        }

        public void SelectDatabase(SetupAutoSyncDatabaseViewModel setupAutoSyncDatabaseViewModel)
        {
            // Every entry is rewritten, so a previous selection is cleared. Afterwards the primary
            // command is told to re-query CanPrimaryButtonExecute, whose result depends on the
            // selection.
            foreach (var database in Databases)
            {
                // This is a reference comparison, so passing null or an object not in Databases
                // deselects every entry, and SelectedDatabase becomes null.
                database.IsSelected = database == setupAutoSyncDatabaseViewModel;
            }

            ((RelayCommand)PrimaryButtonCommand).NotifyCanExecuteChanged();
        }
    }
}
