using System;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class AddGradeAtDateDialogViewModel : ObservableRecipient
    {
        readonly IDataService _dataService;
        readonly IRequestScopeFactory _requestScopeFactory;
        readonly ICommandService _commandService;

        Course _course;
        GradingCriteria _gradingCriteria;
        DateTime _selectedDate;
        int _weight = 1;
        string _title;
        GradingKeySelectionViewModel _selectedGradingKey;
        ObservableCollection<GradingKeySelectionViewModel> _gradingKeys;
        int _maxPoints;

        public AddGradeAtDateDialogViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory, ICommandService commandService)
        {
            _dataService = dataService;
            _requestScopeFactory = requestScopeFactory;
            _commandService = commandService;
        }

        /// <summary>
        /// Must run before the view binds, because WatermarkTitle and the key list read the course
        /// and criteria set here.
        /// </summary>
        public void Init(Course course, GradingCriteria gradingCriteria)
        {
            _course = course;
            _gradingCriteria = gradingCriteria;
            _selectedDate = DateTime.Today;
            LoadGradingKeys();
        }

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }

        public int? Weight
        {
            get
            {
                return _weight;
            }
            // Null becomes 0 and the value is kept within 0 to 100, e.g. 250 becomes 100 and -3
            // becomes 0.
            set
            {
                value ??= 0;
                value = Math.Clamp((int)value, 0, 100);

                SetProperty(ref _weight, (int)value);
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value);
            }
        }

        public string WatermarkTitle
        {
            get
            {
                return string.Format(Resources.NewGradeName, _gradingCriteria.title);
            }
        }

        public int? MaxPoints
        {
            get
            {
                return _maxPoints;
            }
            // Negatives become 0; assigning null throws on the cast.
            set
            {
                value = Math.Max((int)value, 0);
                SetProperty(ref _maxPoints, (int)value);
            }
        }

        public ObservableCollection<GradingKeySelectionViewModel> GradingKeys
        {
            get
            {
                return _gradingKeys;
            }
            set
            {
                SetProperty(ref _gradingKeys, value);
            }
        }

        public GradingKeySelectionViewModel SelectedGradingKey
        {
            get
            {
                return _selectedGradingKey;
            }
            // Picking a real key takes over its maximum points, or 0 if it has none; the
            // placeholder entry leaves MaxPoints as it was. Assigning null throws.
            set
            {
                SetProperty(ref _selectedGradingKey, value);
                if (_selectedGradingKey.GradingKey != null)
                {
                    MaxPoints = _selectedGradingKey.GradingKey.maxPoints.GetValueOrDefault();
                }
            }
        }
        
        /// <summary>
        /// Keys are sorted by name with a placeholder created from null placed first, and that
        /// placeholder becomes the initial selection.
        /// </summary>
        private ObservableCollection<GradingKeySelectionViewModel> LoadGradingKeys()
        {
            var result = new ObservableCollection<GradingKeySelectionViewModel>(_dataService.GetGradingKeys(_course).OrderBy(gradingKey => gradingKey.name).Select(gradingKey => _requestScopeFactory.CreateGradingKeySelection(gradingKey)).ToList());
            result.Insert(0, _requestScopeFactory.CreateGradingKeySelection(null));
            
            GradingKeys = result;
            SelectedGradingKey = GradingKeys.First();

            return GradingKeys;
        }

        RelayCommand _saveNewGradeCommand;

        public RelayCommand SaveNewGradeCommand
        {
            get
            {
                return _saveNewGradeCommand ?? (_saveNewGradeCommand = new RelayCommand(SaveNewGradeCommandExecute));
            }
        }

        private async void SaveNewGradeCommandExecute()
        {
            // An empty title falls back to the watermark text, so the grade always has a
            // description.
            string description = !string.IsNullOrEmpty(_title) ? _title : WatermarkTitle;
            // The placeholder entry means no key, which is sent as id -1.
            var gradingKey = SelectedGradingKey != null && SelectedGradingKey.IsDummy == false ? SelectedGradingKey.GradingKey : null;
            await _commandService.AddNewGradeAtDate(_gradingCriteria.id, description, _course.id, _selectedDate, gradingKey?.id ?? -1, _maxPoints, _weight);
            // Asks listeners to recalculate grades after the grade has been stored.
            Messenger.Send(new RecalculateGradesMessage());
        }
    }
}
