using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrateTo.TeacherStudio.Models;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Lists a course's grading keys and opens the dialog for adding one.
    /// </summary>
    public class GradingKeysViewModel : ObservableObject
    {
        private readonly IDataService _dataService;
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly IContentDialogService _customContentDialogService;

        private Course _course;
        private List<GradingKey> _gradingKeys;
        private ObservableCollection<GradingKeyViewModel> _allGradingKeys;

        private RelayCommand _addGradingKeyCommand;

        public GradingKeysViewModel(
            IDataService dataService,
            IRequestScopeFactory requestScopeFactory,
            IContentDialogService customContentDialogService)
        {
            _dataService = dataService;
            _requestScopeFactory = requestScopeFactory;
            _customContentDialogService = customContentDialogService;
        }

        /// <summary>
        /// The course must be set before the list is loaded, because UpdateGradingKeys queries by
        /// _course.
        /// </summary>
        public void Init(Course course)
        {
            _course = course;
            UpdateGradingKeys();
        }

        /// <summary>
        /// Replaces the whole collection instead of editing it in place, so bindings on
        /// AllGradingKeys and HasGradingKeys both get notified.
        /// </summary>
        public void UpdateGradingKeys()
        {
            _gradingKeys = _dataService.GetGradingKeys(_course);

            AllGradingKeys = new ObservableCollection<GradingKeyViewModel>(_gradingKeys.Select((gradingKey => _requestScopeFactory.CreateGradingKey(_course, gradingKey))));
        }

        /// <summary>
        /// This throws if read before Init, because _gradingKeys is still null.
        /// </summary>
        public bool HasGradingKeys => _gradingKeys.Count > 0;

        public ObservableCollection<GradingKeyViewModel> AllGradingKeys
        {
            get { return _allGradingKeys; }

            set
            {
                SetProperty(ref _allGradingKeys, value);
                OnPropertyChanged(nameof(HasGradingKeys));
            }
        }

        #region >>>>>>>>>>>>>>>>>> AddGradingKeyCommand >>>>>>>>>>>>>>>>>>

        public RelayCommand AddGradingKeyCommand => _addGradingKeyCommand ?? (_addGradingKeyCommand = new RelayCommand(AddGradingKeyCommandExecute));

        /// <summary>
        /// This is async void, so an exception from the dialog is not observed by the command. The
        /// dialog's save command performs the insert; nothing here refreshes the list afterwards.
        /// </summary>
        private async void AddGradingKeyCommandExecute()
        {
            var addGradingKeyViewModel = _requestScopeFactory.CreateAddGradingKey(_course, _dataService.GetGradingSystem(_course));
            await _customContentDialogService.ShowAsync(
                addGradingKeyViewModel,
                Localization.Resources.AddGradingKey,
                "AddGradingKeyTemplate",
                addGradingKeyViewModel.ConfirmDialogLabel,
                addGradingKeyViewModel.SavePointsKeyCommand,
                Localization.Resources.Cancel,
                null);
        }
        #endregion <<<<<<<<<<<<<<<<<< AddGradingKeyCommand <<<<<<<<<<<<<<<<<<
    }
}
