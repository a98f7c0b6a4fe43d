using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.Models.Factories;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// View model for the add-lesson dialog. Call Init before binding; fields are set there without
    /// change notifications.
    /// </summary>
    public class AddLessonViewModel : ObservableRecipient
    {
        private readonly IDataService _dataService;
        private readonly IPlatformService _platformService;
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly IModelFactory _modelFactory;
        private readonly ITeacherStudioSettingsService _settingsService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ICommandService _commandService;

        public AddLessonViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory,
            IPlatformService platformService, IModelFactory modelFactory, ITeacherStudioSettingsService settingsService, IMessageBoxService messageBoxService, ICommandService commandService)
        {
            _dataService = dataService;
            _platformService = platformService;
            _requestScopeFactory = requestScopeFactory;
            _modelFactory = modelFactory;
            _settingsService = settingsService;
            _messageBoxService = messageBoxService;
            _commandService = commandService;
        }

        public void Init(Course? initialCourse, DateTime date)
        {
            HideCourseSwitcher = initialCourse != null;

            // The course list offered for switching excludes the blocker course and inactive
            // courses, but a given initial course is looked up among all courses, so it can be
            // preselected even when it is not in Courses.
            _courses = _requestScopeFactory.CreateCourses(includeBlockerCourse: false, includeInactiveCourses: false);
            if (initialCourse != null)
            {
                var courses = _requestScopeFactory.CreateCourses(includeBlockerCourse: true, includeInactiveCourses: true);
                // SingleOrDefault leaves the selection null if no course matches, and throws if
                // the id occurs twice.
                _selectedCourse = courses.Where(course => course.Course.id == initialCourse.id).SingleOrDefault();
            }
            else
            {
                _selectedCourse = Courses.FirstOrDefault();
            }

            // Only the date part is kept; the time of day lives separately in StartsAtTime.
            _startsAt = date.Date;
            _startsAtTime = new TimeSpan(8, 0, 0);
            // Repetition ends six months after the start by default, e.g. a start on 10 March
            // gives a last day of 10 September.
            _lastDay = _startsAt.AddMonths(6);
            _selectedFrequency = AppointmentRuleRepetitionEnum.EveryWeek;
            _selectedDuration = (AppointmentRuleDuration)_settingsService.LastSelectedLessonDuration;
            _isLastDayVisible = true;
            // Runs after the duration is set so EndsAtTime matches the restored duration, e.g.
            // 08:00 plus OneHour gives 09:00.
            UpdateEndsAtTimeByDuration();
        }

        private bool _isDouble;
        public bool IsDouble
        {
            get => _isDouble;
            set => SetProperty(ref _isDouble, value);
        }

        public string StartsAtTimeHeader => HasEndTime ? Resources.EventFrom : Resources.EventAt;
        
        private AppointmentRuleDuration _selectedDuration;
        public AppointmentRuleDuration SelectedDuration
        {
            get => _selectedDuration;
            set
            {
                SetProperty(ref _selectedDuration, value);
                // The choice is persisted immediately so the next dialog opens with the same
                // duration.
                _settingsService.LastSelectedLessonDuration = (int)_selectedDuration;

                UpdateEndsAtTimeByDuration();
                // A new duration can move EndsAtTime past or onto StartsAtTime, which changes
                // whether saving is allowed.
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        public bool HideCourseSwitcher
        {
            get { return _hideCourseSwitcher; }
            set { SetProperty(ref _hideCourseSwitcher, value); }
        }

        private string _room;
        public string Room
        {
            get => _room;
            set => SetProperty(ref _room, value);
        }

        private ObservableCollection<CourseViewModel> _courses;
        public ObservableCollection<CourseViewModel> Courses
        {
            get => _courses;
        }

        CourseViewModel _selectedCourse;
        public CourseViewModel SelectedCourse
        {
            get => _selectedCourse;
            set
            {
                if (SetProperty(ref _selectedCourse, value))
                {
                    // Raised even though IsLastDayVisible does not depend on the course, so
                    // bindings refresh after a switch.
                    OnPropertyChanged(nameof(IsLastDayVisible));
                    SaveCommand.NotifyCanExecuteChanged();
                }
            }
        }

        bool _isLastDayVisible;
        public bool IsLastDayVisible
        {
            get => _isLastDayVisible;
            set
            {
                SetProperty(ref _isLastDayVisible, value);
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        bool _hasEndTime;
        public bool HasEndTime
        {
            get { return _hasEndTime; }
            set
            {
                SetProperty(ref _hasEndTime, value);
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        DateTime _startsAt;
        public DateTime StartsAt
        {
            get => _startsAt;
            set
            {
                // Comparing dates only ignores picker updates that change just the time part, so
                // LastDay is not reset.
                if (_startsAt == value.Date)
                    return;
                SetProperty(ref _startsAt, value.Date);
                UpdateEndsAtTimeByDuration();
                // Changing the start day resets the last day to six months later, discarding a
                // last day the user chose.
                LastDay = StartsAt.AddMonths(6);
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        TimeSpan _startsAtTime;
        public TimeSpan StartsAtTime
        {
            get => _startsAtTime;
            set
            {
                // Skipping equal values avoids recomputing EndsAtTime, which would overwrite an
                // end time typed by the user.
                if (StartsAtTime == value)
                    return;
                SetProperty(ref _startsAtTime, value);
                UpdateEndsAtTimeByDuration();

                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        TimeSpan _endsAtTime;
        public TimeSpan EndsAtTime
        {
            get => _endsAtTime;
            set
            {
                if (EndsAtTime == value)
                    return;
                SetProperty(ref _endsAtTime, value);
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        public IEnumerable<AppointmentRuleDuration> Durations
        {
            get
            {
                // Custom and WholeDay are removed first so Custom can be re-added at the end, only
                // when a custom length in minutes was stored.
                var durations = Enum.GetValues(typeof(AppointmentRuleDuration))
                    .OfType<AppointmentRuleDuration>()
                    .ToList();
                durations.Remove(AppointmentRuleDuration.Custom);
                durations.Remove(AppointmentRuleDuration.Day);

                if (_settingsService.LastSelectedLessonDurationMinutes != 0)
                    durations.Add(AppointmentRuleDuration.Custom);

                return durations;
            }
        }

        AppointmentRuleRepetitionEnum _selectedFrequency;
        public AppointmentRuleRepetitionEnum SelectedFrequency
        {
            get => _selectedFrequency;
            set
            {
                SetProperty(ref _selectedFrequency, value);
                SaveCommand.NotifyCanExecuteChanged();
                IsLastDayVisible = _selectedFrequency != AppointmentRuleRepetitionEnum.Once;
            }
        }

        /// <summary>
        /// WeeklyBlocker and OneDay are not offered for lessons.
        /// </summary>
        public IEnumerable<AppointmentRuleRepetitionEnum> Repetitions =>
            Enum.GetValues(typeof(AppointmentRuleRepetitionEnum))
                .OfType<AppointmentRuleRepetitionEnum>()
                .Where(frequency => frequency != AppointmentRuleRepetitionEnum.WeeklyBlocker && frequency != AppointmentRuleRepetitionEnum.OneDay)
                .ToArray();

        public bool HasMultipleDays => _selectedFrequency != AppointmentRuleRepetitionEnum.Once;

        private bool _isSaveCommandRunning;
        DateTime _lastDay;
        private bool _hideCourseSwitcher;

        public DateTime LastDay
        {
            get => _lastDay;
            set
            {
                SetProperty(ref _lastDay, value.Date);
                SaveCommand.NotifyCanExecuteChanged();
            }
        }

        RelayCommand _saveCommand;
        public RelayCommand SaveCommand
        {
            get => _saveCommand ?? (_saveCommand = new RelayCommand(saveCommandExecute, canSaveCommand));
        }
        /// <summary>
        /// Saving needs an end after the start, so OneLesson, where end equals start, cannot be
        /// saved until the end time changes; the last day is only checked while it is visible.
        /// </summary>
        bool canSaveCommand()
            => _selectedCourse != null && _startsAtTime < _endsAtTime && (!IsLastDayVisible || LastDay >= _startsAt);

        async void saveCommandExecute()
        {
            // Guards against a second click while the first save is still awaiting; the flag is
            // never reset because the dialog is closed afterwards.
            if (_isSaveCommandRunning) return;
            _isSaveCommandRunning = true;
            await Save();
            // The dialog is closed even when Save returned early after the blocker warning.
            Messenger.Send(new CloseDialogMessage(this));
            Messenger.Send(new UpdateScheduleMessage());
        }

        RelayCommand _setTimeCommand;
        public RelayCommand SetTimeCommand
        {
            get => _setTimeCommand ?? (_setTimeCommand = new RelayCommand(SetTimeCommandExecute));
        }
        void SetTimeCommandExecute()
        {
            HasEndTime = true;
        }

        async Task Save()
        {
            // The clash check covers only non-repeating lessons; repeating series are added
            // without it.
            if (!AppointmentExtensions.IsRepeating(_selectedFrequency))
            {
                var blockerEvent = _dataService.GetBlockerEvent(_startsAt + _startsAtTime, _startsAt + _endsAtTime);
                if (blockerEvent != null)
                {
                    await _messageBoxService.ShowAsync(
                        string.Format(Resources.NewLessonIsBlockedWarningDescription, blockerEvent.title),
                        Resources.NewLessonIsBlockedWarningTitle);

                    return;
                }
            }

            await _commandService.AddLessons(courseId: _selectedCourse.Course.id,
                                                room: _room,
                                                startsAt: _startsAt,
                                                lastDay: _selectedFrequency.IsRepeating() ? _lastDay : _startsAt,
                                                startsAtTime: _startsAtTime,
                                                endsAtTime: _endsAtTime,
                                                repeat: _selectedFrequency,
                                                isDouble: _isDouble);

            // An end time set by hand is remembered as a Custom duration in minutes, e.g. 08:00 to
            // 09:40 stores 100.
            if (HasEndTime)
            {
                _settingsService.LastSelectedLessonDuration = (int)AppointmentRuleDuration.Custom;
                _settingsService.LastSelectedLessonDurationMinutes = Convert.ToInt32((_endsAtTime - _startsAtTime).TotalMinutes);
            }

            Messenger.Send(new CourseAppointmentsChangedMessage(_selectedCourse.Course));
        }

        void UpdateEndsAtTimeByDuration()
        {
            // Writes the field directly and raises EndsAtTime once at the end, so SaveCommand is
            // not re-evaluated here.
            switch (SelectedDuration)
            {
                case AppointmentRuleDuration.None:
                    // OneLesson leaves the end equal to the start; the lesson length is not
                    // computed here.
                    _endsAtTime = StartsAtTime;
                    break;
                case AppointmentRuleDuration.ThirtyMinutes:
                    _endsAtTime = StartsAtTime + new TimeSpan(0, 30, 0);
                    break;
                case AppointmentRuleDuration.FourtyFiveMinutes:
                    _endsAtTime = StartsAtTime + new TimeSpan(0, 45, 0);
                    break;
                case AppointmentRuleDuration.OneHour:
                    _endsAtTime = StartsAtTime + new TimeSpan(1, 0, 0);
                    break;
                case AppointmentRuleDuration.NinetyMinutes:
                    _endsAtTime = StartsAtTime + new TimeSpan(0, 90, 0);
                    break;
                case AppointmentRuleDuration.TwoHours:
                    _endsAtTime = StartsAtTime + new TimeSpan(2, 0, 0);
                    break;
                case AppointmentRuleDuration.Day:
                    // WholeDay strips the time from the start and sets the end time to zero.
                    _startsAt = StartsAt.Date;
                    OnPropertyChanged(nameof(StartsAt));
                    _endsAtTime = new TimeSpan();
                    break;
                case AppointmentRuleDuration.Custom:
                    _endsAtTime = StartsAtTime + new TimeSpan(0, _settingsService.LastSelectedLessonDurationMinutes, 0);
                    break;
            }
            OnPropertyChanged(nameof(EndsAtTime));
        }
    }
}
