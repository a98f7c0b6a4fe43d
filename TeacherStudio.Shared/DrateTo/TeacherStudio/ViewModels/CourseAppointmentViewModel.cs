using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Screen for one course appointment. It holds the attendance, grading, planning and
    /// preparation facets and lets the user switch between the course's appointments.
    /// </summary>
    public class CourseAppointmentViewModel : FacetteListViewModel, INavigationViewModel
    {
        private Course _course;
        private Appointment _appointment;
        private IFlyoutService _flyoutService;
        private IContentDialogService _contentDialogService;
        private IPlatformService _platformService;
        private IContentDialogService _customContentDialogService;
        private AppointmentViewModel _appointmentCache;
        private bool _isShowingStudentPicker;
        private AppointmentRule _appointmentRule;
        private bool _isDialogActive;
        private CourseAppointmentAttendancesViewModel _attendances;
        private CourseAppointmentGradingViewModel _grading;
        private CourseAppointmentLessonPlanningViewModel _planning;
        private CourseAppointmentPreparationsViewModel _preparations;
        private RelayCommand _editSeatingPlanCommand;
        private RelayCommand _editSeatingPlanOptionsCommand;
        private RelayCommand _upCommand;
        private RelayCommand<object> _addStudentCommand;
        private RelayCommand _showImportStudentDialogCommand;
        private RelayCommand _addGradeCommand;
        private RelayCommand _showAttendanceLegendCommand;

        public CourseAppointmentViewModel
        (
            IDataService dataService,
            INavigationService navigationService,
            IFlyoutService flyoutService,
            IContentDialogService contentDialogService,
            IPlatformService platformService,
            IRequestScopeFactory requestScopeFactory,
            IDispatcherService dispatcherService,
            IContentDialogService customContentDialogService,
            ICommandService commandService
        ) 
        : base(dataService, navigationService, requestScopeFactory, dispatcherService, commandService)
        { 
            _flyoutService = flyoutService;
            _contentDialogService = contentDialogService;
            _platformService = platformService;
            _customContentDialogService = customContentDialogService;

            // Another screen can invalidate this appointment through ResetAppointmentMessage,
            // which resets the cached view model and may navigate away.
            Messenger.Register<ResetAppointmentMessage>(this, (r, m) => { ResetAppointmentMessageReceived(m); });
        }

        /// <summary>
        /// navigationParams must split on "___" into at least three parts, with the course id at
        /// index 1 and the appointment id at index 2. For example, "x___12___345" gives course 12
        /// and appointment 345. A shorter or non-numeric value throws.
        /// </summary>
        public override void Init(string navigationParams)
        {
            var navParams = navigationParams.Split("___");
            var courseId = System.Convert.ToInt32(navParams[1]);
            var appointmentId = System.Convert.ToInt32(navParams[2]);

            _course = DataService.GetCourse(courseId);
            _appointment = DataService.GetAppointment(appointmentId);

            // Attendances is reused if it already exists, while the other three facets are created
            // anew on each Init. Facettes is appended to and never cleared here.
            if (_attendances == null)
            {
                _attendances = RequestScopeFactory.CreateCourseAppointmentAttendances(_course, _appointment);
            }
            Facettes.Add(_attendances);
            _grading = RequestScopeFactory.CreateCourseAppointmentGrading(_course, _appointment);
            Facettes.Add(_grading);
            _planning = RequestScopeFactory.CreateCourseAppointmentLessonPlanning(_course, _appointment);
            Facettes.Add(_planning);
            _preparations = RequestScopeFactory.CreateCourseAppointmentPreparations(_course, _appointment);
            Facettes.Add(_preparations);
        }

        public bool CanNavigateLateral()
        {
            return true;
        }

        public CourseAppointmentAttendancesViewModel Attendances => _attendances;
        public CourseAppointmentGradingViewModel Grading => _grading;
        public CourseAppointmentLessonPlanningViewModel Planning => _planning;
        public CourseAppointmentPreparationsViewModel Preparations => _preparations;
        public AppointmentViewModel Appointment => _appointmentCache ?? (_appointmentCache = RequestScopeFactory.CreateAppointment(_course, _appointment));

        public override string HeaderBarTemplate =>
            "CourseAppointmentViewHeaderBarTemplate";

        public override string CommandBarTemplate =>
            "CourseAppointmentViewCommandBarTemplate";

        public override string Title =>
            _course.title;

        public override string Subtitle
        {
            get
            {
                if (_appointment == null)
                {
                    return string.Empty;
                }

                var result = _appointment.firstDay.DayOfWeekToString(true);

                result += $", {_appointment.firstDay.ToDayString(true)}";

                // The parentheses test the appointment's own room, but the text uses Room, which
                // can fall back to the rule's room. So a rule-only room never opens the
                // parentheses on its own.
                if (!string.IsNullOrEmpty(Time) || !string.IsNullOrEmpty(_appointment.room))
                {
                    result += " (";
                    if (!string.IsNullOrEmpty(Time))
                    {
                        result += Time;
                    }
                    // Without a time this gives "(, Room)", because the comma is always added in
                    // front of the room.
                    if (!string.IsNullOrEmpty(Room))
                    {
                        result += $", {Room}";
                    }
                    result += ")";
                }

                if (!string.IsNullOrEmpty(_appointment.descriptionShort))
                {
                    result += " " + _appointment.descriptionShort;
                }
                return result;
            }
        }

        public string Initials =>
            string.Empty;

        public object ImageSource =>
            null;

        public string Time
        {
            get
            {
                if (_appointment == null)
                {
                    return string.Empty;
                }

                // An all-day appointment gets no time text when it has a course. The full-day
                // label is used only when there is no course.
                if (_appointment.isAllDay)
                {
                    if (_course != null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return Resources.FullTime;
                    }
                }

                // A zero-length appointment shows only its start, for example "08:00". Otherwise
                // both times show, for example "08:00 - 09:30".
                var res = _appointment.startTime.ToString(@"hh\:mm");
                if (_appointment.startTime != _appointment.endTime)
                {
                    res += " - " + _appointment.endTime.ToString(@"hh\:mm");
                }

                return res;
            }
        }

        public string Room
        {
            get
            {
                if (_appointment == null)
                {
                    return string.Empty;
                }

                if (!string.IsNullOrEmpty(_appointment.room))
                {
                    return _appointment.room;
                }

                // The rule is looked up once and cached. UpdateSelectedItem clears it when the
                // appointment changes.
                if (_appointmentRule == null)
                {
                    _appointmentRule = DataService.GetAppointmentRule(_appointment);
                }

                return _appointmentRule.room;
            }
        }

        public override Course Course => _course;

        public override string Color =>
            _course.courseColor;

        public RelayCommand EditSeatingPlanCommand =>
            _editSeatingPlanCommand ?? (_editSeatingPlanCommand = new RelayCommand(EditSeatingPlanCommandExecute));

        private void EditSeatingPlanCommandExecute()
        {
            NavigationService.Navigate("Views.EditSeatingPlanView", _course.id);
        }

        public RelayCommand EditSeatingPlanOptionsCommand =>
            _editSeatingPlanOptionsCommand ?? (_editSeatingPlanOptionsCommand = new RelayCommand(EditSeatingPlanOptionsCommandExecute));

        private async void EditSeatingPlanOptionsCommandExecute()
        {
            await _contentDialogService.ShowAsync(null, Resources.SeatingPlanOptions, "SeatingPlanOptionsTemplate", Resources.Close, null);            
        }

        public override RelayCommand UpCommand =>
            _upCommand ?? (_upCommand = new RelayCommand(UpCommandExecute));

        private void UpCommandExecute()
        {
            NavigationService.NavigateToCourse(_course);
        }

        public RelayCommand<object> AddStudentCommand =>
            _addStudentCommand ?? (_addStudentCommand = new RelayCommand<object>(AddStudentCommandExecute));

        private async void AddStudentCommandExecute(object frameworkElement)
        {
            await Commands.AddStudentCommandExecute(RequestScopeFactory.CreateAddStudentToCourse(_course), _contentDialogService, _platformService, _flyoutService, frameworkElement);
        }        

        /// <summary>
        /// Appointments are loaded off the UI thread and shown in chronological order by
        /// FirstDayWithTime.
        /// </summary>
        protected override async Task<List<Model>> GetItems()
        {
            return new List<Model>((
                await Task.Run(() =>
                {
                    return new List<Model>(DataService.GetAppointments(_course, true));
                })
                ).Cast<Appointment>().OrderBy(appointment => appointment.FirstDayWithTime));
        }

        protected override void UpdateSelectedItem(Model selectedItem)
        {
            // The before-change hook runs even when the selection becomes null. In that case the
            // current appointment is kept and the after-change hook is skipped.
            CallBeforeSelectedItemChange();
            if (selectedItem == null)
            {
                return;
            }

            _appointment = selectedItem as Appointment;
            _appointmentRule = null;
            OnPropertyChanged(nameof(Subtitle));
            OnPropertyChanged(nameof(CompleteTitle));
            // The cached AppointmentViewModel belongs to the previous appointment, so it is
            // dropped and rebuilt lazily on the next read of Appointment.
            _appointmentCache = null;
            OnPropertyChanged(nameof(Appointment));

            CallSelectedItemChanged();
        }

        protected override void SetInitialSelectedItem()
        {
            // The list stays on the appointment the screen was opened with. If that appointment is
            // missing, the first one is used, and First throws when the list is empty.
            var firstAppointment = Items.Cast<Appointment>().FirstOrDefault(appointment => appointment.id == _appointment.id);
            if (firstAppointment == null)
            {
                SelectedItem = Items.Cast<Appointment>().First();
                return;
            }
            SelectedItem = firstAppointment;
        }

        public RelayCommand ShowImportStudentDialogCommand =>
            _showImportStudentDialogCommand ?? (_showImportStudentDialogCommand = new RelayCommand(ShowImportStudentDialogCommandExecute, CanShowImportStudentDialogCommand));

        private bool CanShowImportStudentDialogCommand()
        {
            return !_isShowingStudentPicker;
        }

        /// <summary>
        /// The flag plus NotifyCanExecuteChanged keep the import command disabled while the picker
        /// is open. The finally block restores it on every path.
        /// </summary>
        private async Task ShowStudentsPickerDialog()
        {
            _isShowingStudentPicker = true;

            try
            {
                ShowImportStudentDialogCommand.NotifyCanExecuteChanged();            

                var vm = RequestScopeFactory.CreateStudentsPicker();
                var res = await _contentDialogService.ShowAsync(vm, Resources.ImportStudents, "StudentsPickerTemplate", Resources.Choose, vm.SaveCommand, Resources.Cancel, null);
                if (res == DialogResult.Primary)
                {
                    var messagesToSend = new List<(Course course, Student student)>();

                    // Each mode imports a different source: the chosen students, or every student
                    // of the chosen course. Unknown imports nothing. One StudentChangedMessage is
                    // sent for each pair the command service returns.
                    switch (vm.ImportMode.ToStudentImportMode())
                    {
                        case StudentImportMode.Name:
                            var addedByName = await CommandService.AddStudentsToCourse(_course.id, vm.SelectedStudents.Select(student => student.Student.id).ToList());
                            messagesToSend.AddRange(addedByName);
                            break;
                        case StudentImportMode.Course:
                            var addedByCourse = await CommandService.AddStudentsToCourse(_course.id, vm.SelectedCourse.Students.Select(student => student.Student.id).ToList());
                            messagesToSend.AddRange(addedByCourse);
                            break;
                        case StudentImportMode.Unknown:
                            break;
                    }

                    foreach (var (course, student) in messagesToSend)
                    {
                        Messenger.Send(new StudentChangedMessage(student, course, StudentChange.Added));
                    }
                }
            }
            finally
            {
                _isShowingStudentPicker = false;
                ShowImportStudentDialogCommand.NotifyCanExecuteChanged();
            }
        }
        private async void ShowImportStudentDialogCommandExecute()
        {
            Messenger.Send(new AddStudentStartedMessage());
            await ShowStudentsPickerDialog();
        }

        public RelayCommand AddGradeCommand =>
            _addGradeCommand ?? (_addGradeCommand = new RelayCommand(AddGradeCommandExecute));
        protected async void AddGradeCommandExecute()
        {
            await ShowAddGradeDialog();
        }

        private async Task ShowAddGradeDialog()
        {
            // This method uses its own flag instead of a CanExecute check, so the command stays
            // enabled and repeat clicks simply return while a dialog is open.
            if (_isDialogActive)
            {
                return;
            }
            _isDialogActive = true;
            try
            {
                var vm = RequestScopeFactory.CreateAddGradeDialog(_course, _appointment);
                // PreventNavigation is set before the dialog opens so the grade dialog stays on
                // the current screen.
                vm.PreventNavigation = true;

                await _customContentDialogService.ShowAsync(vm, Resources.GradeNow, "AddGradeDialogTemplate", Resources.GradeNow, vm.SaveCommand, Resources.Cancel, vm.CancelSaveCommand);
            }
            finally
            {
                _isDialogActive = false;
            }
        }

        void ResetAppointmentMessageReceived(ResetAppointmentMessage msg)
        {
            // Only messages for the displayed appointment are handled. When lessons have moved,
            // this screen is replaced only if the facette list is the current page.
            if (_appointment.id == msg.Appointment.id)
            {
                // The message carries the appointment as read again after the change.
                _appointment = msg.Appointment;
                _appointmentCache = null;
                OnPropertyChanged(nameof(Appointment));
                OnPropertyChanged(nameof(Subtitle));

                if (msg.LessonsHaveBeenMoved)
                {
                    if (NavigationService.IsCurrentPage("Views.FacetteListView"))
                    {
                        var courseAppointment = $"{_course.id}___{_appointment.id}";
                        // On UWP the app navigates to the course detail and removes this page from
                        // the back stack. Other platforms go back to the main page.
                        if (_platformService.IsUWP)
                        {
                            NavigationService.Navigate("Views.CourseDetailView", courseAppointment);
                            NavigationService.RemoveFromBackStack("Views.FacetteListView");
                        }
                        else
                        {
                            NavigationService.NavigateTo("MainPage");
                        }
                    }
                }
            }
        }

        public RelayCommand ShowAttendanceLegendCommand =>
        _showAttendanceLegendCommand ?? (_showAttendanceLegendCommand = new RelayCommand(ShowAttendanceLegendCommandExecute));
        private async void ShowAttendanceLegendCommandExecute()
        {
            await _contentDialogService.ShowAsync(this, Resources.AttendanceLegend, "AttendanceLegendTemplate", Resources.Close, null, string.Empty);
        }
    }
}
