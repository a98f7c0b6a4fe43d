using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels.Exchange;
using ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class CourseDetailTermViewModel : ObservableRecipient
    {
        private readonly IGradingDataService _gradingDataService;
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly ICourseDataService _courseDataService;
        private readonly IContentDialogService _contentDialogService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IEmailService _emailService;
        private readonly IDataService _dataService;
        private readonly IFlyoutService _flyoutService;
        private readonly IPlatformService _platformService;
        private readonly ICommandService _commandService;
        private readonly INavigationService _navigationService;

        private bool _isRunningCourse;
        private bool _isPrintRunning;
        private bool _hasMultipleTerms = false;

        private Course _course;
        private StudentsPerformanceViewModel _studentsPerformance;
        private CourseDetailGradingTreeViewModel _gradingTree;
        private GradingKeysViewModel _gradingKeys;
        private CourseGradingTreeAggregate _courseGradingTree;

        public CourseDetailTermViewModel(
            IGradingDataService gradingDataService,
            IRequestScopeFactory requestScopeFactory,
            ICourseDataService courseDataService,
            IContentDialogService contentDialogService,
            IMessageBoxService messageBoxService,
            IEmailService emailService,
            IDataService dataService,
            IFlyoutService flyoutService,
            IPlatformService platformService,
            ICommandService commandService,
            INavigationService navigationService
        )
        {
            _gradingDataService = gradingDataService;
            _requestScopeFactory = requestScopeFactory;
            _courseDataService = courseDataService;
            _contentDialogService = contentDialogService;
            _messageBoxService = messageBoxService;
            _emailService = emailService;
            _dataService = dataService;
            _flyoutService = flyoutService;
            _platformService = platformService;
            _commandService = commandService;
            _navigationService = navigationService;
        }

        /// <summary>
        /// This must run before any lazy property is read. StudentsPerformance, GradingKeys and the
        /// grading tree capture _course and the aggregate when first created.
        /// </summary>
        public void Init(Course course, bool isRunningCourse, bool hasMultipleTerms)
        {
            _course = course;
            _isRunningCourse = isRunningCourse;
            _hasMultipleTerms = hasMultipleTerms;
            Reset();
        }

        private List<MenuItemViewModel> _menuItems;
        public List<MenuItemViewModel> MenuItems
        {
            get
            {
                // The menu is built once. Its items hold the command instances, whose can-execute
                // state changes on its own without rebuilding the menu.
                if (_menuItems == null)
                {
                    _menuItems = new List<MenuItemViewModel>
                    {
                        new MenuItemViewModel(Resources.AddStudentHeader, AddStudentCommand),
                        new MenuItemViewModel(Resources.AddExistingStudent, ShowImportStudentDialogCommand),
                        new MenuItemSeparatorViewModel(),
                        new MenuItemViewModel(Resources.ExportToExcel, ExportToExcelCommand),
                        new MenuItemViewModel(Resources.SendMailToCourse, SendMailToAllStudentsCommand),
                        new MenuItemViewModel(Resources.ContinueCourse, ContinueCourseCommand),
                        new MenuItemViewModel(Resources.DeleteTerm, ShowDeleteTermFlyoutCommand),
                    };
                }
                return _menuItems;
            }
        }

        public ResourcesInstance LocalizedResources => Localization.LocalizedStrings.LocalizedResourcesInstance;
        public bool IsRunningCourse => _isRunningCourse;

        public string Title
        {
            get
            {
                // The running course gets a generic title. Older terms use the title from the
                // course data service.
                if (_isRunningCourse == true)
                {
                    return Resources.CourseTermCurrent;
                }
                return _courseDataService.GetTermTitle(_course);
            }
        }

        public StudentsPerformanceViewModel StudentsPerformance
        {
            get
            {
                if (_studentsPerformance == null)
                {
                    // This is created on first access and kept for the view model's lifetime.
                    // Refreshes go through LoadStudents, not recreation.
                    _studentsPerformance = _requestScopeFactory.CreateStudentsPerformance(_course);
                }
                return _studentsPerformance;
            }
        }

        public CourseDetailGradingTreeViewModel GradingTree
        {
            get
            {
                if (_gradingTree == null)
                {
                    // The grading tree is built from whatever aggregate Reset last loaded. Later
                    // refreshes go through UpdateGrades, which resets the existing tree instead of
                    // creating a new one.
                    _gradingTree = _requestScopeFactory.CreateCourseDetailGradingTree(_courseGradingTree);
                }

                return _gradingTree;
            }
        }

        public GradingKeysViewModel GradingKeys
        {
            get
            {
                if (_gradingKeys == null)
                {
                    _gradingKeys = _requestScopeFactory.CreateGradingKeys(_course);
                }
                return _gradingKeys;
            }
        }

        /// <summary>
        /// Only the running course's term can be deleted, and only while another term exists to
        /// fall back on.
        /// </summary>
        public bool CanDeleteTerm => _hasMultipleTerms && _isRunningCourse;

        private RelayCommand _exportToExcelCommand;
        public RelayCommand ExportToExcelCommand
        {
            get
            {
                if (_exportToExcelCommand == null)
                {
                    _exportToExcelCommand = new RelayCommand(ExportToExcelCommandExecute, CanShowPrintPreviewCommand);
                }
                return _exportToExcelCommand;
            }
        }

        /// <summary>
        /// Export is disabled while a print is running.
        /// </summary>
        private bool CanShowPrintPreviewCommand()
        {
            return !_isPrintRunning;
        }

        private async void ExportToExcelCommandExecute()
        {
            // Agenda appointments are loaded before the export dialog is built, so the export sees
            // them.
            var scope = _requestScopeFactory.CreateCourse(_course);
            await scope.LoadAgendaAppointments();
            var exportToExcel = _requestScopeFactory.CreateExportToExcel(scope);
            // The dialog's confirm and cancel commands come from the export view model itself.
            await _contentDialogService.ShowAsync(exportToExcel, Resources.ExportToExcel, "ExportCourseToExcelDataTemplate", Resources.Export, exportToExcel.ConfirmExportToExcelCommand, Resources.Cancel, exportToExcel.CancelCommand, null, null, "", true, false, null);
        }

        private RelayCommand _sendMailToAllStudentsCommand;
        public RelayCommand SendMailToAllStudentsCommand
        {
            get
            {
                if (_sendMailToAllStudentsCommand == null)
                {
                    _sendMailToAllStudentsCommand = new RelayCommand(SendMailToAllStudentsCommandExecute);
                }
                return _sendMailToAllStudentsCommand;
            }
        }

        private async void SendMailToAllStudentsCommandExecute()
        {
            var students = _dataService.GetStudents(_course).Select(s => _requestScopeFactory.CreateStudent(s));
            
            // Only the first e-mail contact of each student is used. Students without one, or
            // whose first contact is empty, are skipped. Addresses are trimmed before sending.
            var addresses = students.Select(student => student.EmailContacts.FirstOrDefault()).Where(contact => contact != null && !string.IsNullOrEmpty(contact.ContactContent)).Select(contact => contact.ContactContent.Trim()).ToArray();
            // If no student has a usable address, no send is attempted and the user is told why.
            if (addresses.Length == 0)
            {
                await _messageBoxService.ShowAsync(Resources.NoStudentsWithEmailAddresses, Resources.SendingOfMailNotPossible);
                return;
            }

            // Any exception from Send is caught here. The user instead gets the full address list,
            // so the mail can still be written by hand.
            int error = 0;
            try
            {
                await _emailService.Send(addresses);
            }
            catch (Exception e)
            {
                error = 1;
            }

            if (error == 1)
            {                
                var builder = new StringBuilder();
                foreach (var address in addresses)
                {
                    builder.AppendLine(address);
                }
                await _messageBoxService.ShowAsync(Resources.MailSendAdressesError + "\n\n" + builder.ToString(), Resources.SendEmailFailed);
            }
        }

        private RelayCommand _continueCourseCommand;
        public RelayCommand ContinueCourseCommand
        {
            get
            {
                if (_continueCourseCommand == null)
                {
                    _continueCourseCommand = new RelayCommand(ContinueCourseCommandExecute, CanContinueCourseCommand);
                }
                return _continueCourseCommand;
            }
        }

        private bool CanContinueCourseCommand()
        {
            // A course can only be continued from its last term, and only once that term has
            // appointments.
            return _dataService.IsLastTerm(_course) && _dataService.HasAppointments(_course);
        }

        private async Task ShowContinueCourseDialog()
        {
            var continueCourse = _requestScopeFactory.CreateContinueCourse(_course);
            var result = await _contentDialogService.ShowConfirmationDialog(Resources.ContinueCourse, Resources.ContinueCourseDescription, Resources.ContinueCourseButtonCommand, Resources.Cancel);
            if (result == DialogResult.Primary)
            {
                // The new term is created first. Navigation and the messages below all need
                // newCourse, and they tell other views to reload and select it.
                var newCourse = await _commandService.ContinueCourse(_course.id);

                _navigationService.NavigateToCourse(newCourse, null, true);
                Messenger.Send(new ReloadCourseMasterDetailMessage());
                Messenger.Send(new SelectCourseTermMessage(_course, newCourse));
                Messenger.Send(new TermsChangedMessage());
            }
        }

        private async void ContinueCourseCommandExecute()
        {
            await ShowContinueCourseDialog();
        }

        private RelayCommand<object> _showDeleteTermFlyoutCommand;
        public RelayCommand<object> ShowDeleteTermFlyoutCommand
        {
            get
            {
                if (_showDeleteTermFlyoutCommand == null)
                {
                    _showDeleteTermFlyoutCommand = new RelayCommand<object>(ShowDeleteTermFlyoutCommandExecute, CanShowDeleteTermFlyout);
                }
                return _showDeleteTermFlyoutCommand;
            }
        }

        private bool CanShowDeleteTermFlyout(object frameworkElement)
        {
            return CanDeleteTerm;
        }

        private async void ShowDeleteTermFlyoutCommandExecute(object frameworkElement)
        {
            var deleteTerm = _requestScopeFactory.CreateDeleteTerm(_course);
            var result = await _contentDialogService.ShowConfirmationDialog(Resources.DeleteTerm, deleteTerm.DeleteTermDescription, Resources.Delete, Resources.Cancel);
            if (result == DialogResult.Primary)
            {
                // The root course is looked up before DeleteTerm runs, while _course still exists
                // as a term, so the remaining terms can be listed afterwards.
                var rootCourse = _dataService.GetRootCourse(_course);
                await _commandService.DeleteTerm(_course.id);

                var terms = _dataService.GetTerms(rootCourse);
                // The flyout is closed before the messages go out, so receivers react to the
                // deletion with the confirmation UI already gone.
                _flyoutService.CloseFlyout(DialogResult.OK);
                // Last() throws on an empty list. Deleting is only enabled when CanDeleteTerm
                // holds, which needs more than one term, so at least one term remains to select.
                Messenger.Send(new SelectCourseTermMessage(_course, terms.Last()));
                Messenger.Send(new TermsChangedMessage());
                Messenger.Send(new ReloadCourseMasterDetailMessage());
            }
        }

        private RelayCommand<object> _addStudentCommand;
        public RelayCommand<object> AddStudentCommand
        {
            get
            {
                if (_addStudentCommand == null)
                {
                    _addStudentCommand = new RelayCommand<object>(AddStudentCommandExecute);
                }
                return _addStudentCommand;
            }
        }

        private async void AddStudentCommandExecute(object frameworkElement)
        {
            var addStudentToCourse = _requestScopeFactory.CreateAddStudentToCourse(_course);
            await Commands.AddStudentCommandExecute(addStudentToCourse, _contentDialogService, _platformService, _flyoutService, frameworkElement);
        }

        private RelayCommand _showImportStudentDialogCommand;
        public RelayCommand ShowImportStudentDialogCommand
        {
            get
            {
                if (_showImportStudentDialogCommand == null)
                {
                    _showImportStudentDialogCommand = new RelayCommand(ShowImportStudentDialogCommandExecute);
                }
                return _showImportStudentDialogCommand;
            }
        }

        private async Task ShowStudentsPickerDialog()
        {
            try
            {
                // Can-execute is refreshed when the picker opens and again in finally. The second
                // refresh runs even if the dialog or an import call throws.
                ShowImportStudentDialogCommand.NotifyCanExecuteChanged();
                var studentsPicker = _requestScopeFactory.CreateStudentsPicker();
                var result = await _contentDialogService.ShowAsync(studentsPicker, Resources.ImportStudents, "StudentsPickerTemplate", Resources.Choose, studentsPicker.SaveCommand, Resources.Cancel, null, null, null, "", false, false, null);
                if (result == DialogResult.Primary)
                {
                    var messagesToSend = new List<(Course, Student)>();
                    var importMode = studentsPicker.ImportMode.ToStudentImportMode();
                    // Only the Name and Course modes add students. For any other mode nothing is
                    // added, but CourseChangedMessage is still sent.
                    switch (importMode)
                    {
                        case StudentImportMode.Name:
                            var addedStudentMessagesByName = await _commandService.AddStudentsToCourse(_course.id, studentsPicker.SelectedStudents.Select(student => student.Student.id).ToList());
                            messagesToSend.AddRange(addedStudentMessagesByName);
                            break;
                        case StudentImportMode.Course:
                            // In Course mode every student of the chosen course is imported, not a
                            // selection.
                            var addedStudentMessagesByCourse = await _commandService.AddStudentsToCourse(_course.id, studentsPicker.SelectedCourse.Students.Select(student => student.Student.id).ToList());
                            messagesToSend.AddRange(addedStudentMessagesByCourse);
                            break;
                    }
            
                    // This goes through WeakReferenceMessenger.Default, while the per-student
                    // messages below go through this recipient's Messenger. It is sent once, after
                    // all additions finish.
                    WeakReferenceMessenger.Default.Send(new CourseChangedMessage(_course));
                    // One StudentChangedMessage per (course, student) pair returned by
                    // AddStudentsToCourse, so receivers can see which course each student was
                    // added to.
                    foreach ((var modifiedCourse, var addedStudent) in messagesToSend)
                    {
                        Messenger.Send(new StudentChangedMessage(addedStudent, modifiedCourse, StudentChange.Added));
                    }                    
                }
            }
            finally
            {
                ShowImportStudentDialogCommand.NotifyCanExecuteChanged();
            }

        }

        private async void ShowImportStudentDialogCommandExecute()
        {
            await ShowStudentsPickerDialog();
        }

        private void Reset()
        {
            _courseGradingTree = _gradingDataService.GetCourseGradingTree(_course);
        }

        public void UpdateGrades()
        { 
            // The aggregate must be reloaded before GradingTree is touched. If the tree is first
            // created here, it is built from the fresh aggregate and then reset with the same one.
            Reset();
            GradingTree.Reset(_courseGradingTree);
        }

        public void UpdateGradingKeys()
        {
            GradingKeys?.UpdateGradingKeys();
        }

        public async Task UpdateStudents()
        {
            await StudentsPerformance.LoadStudents(true);
        }
    }

    public class CourseDetailViewModel : DetailViewModel
    {
        private readonly IRequestScopeFactory _requestScopeFactory;
        private readonly IGradingDataService _gradingDataService;
        private readonly ICourseDataService _courseDataService;
        private readonly IDataService _dataService;
        private readonly OptionsSettingsViewModel _options;

        private Course _course;
        private CourseAggregate _courseAggregate;

        private CourseDetailHeaderViewModel _courseDetailHeader;

        private ObservableCollection<CourseDetailTermViewModel> _terms;
        private bool _hasMultipleTerms = false;
        private bool _hasUnloadedTerms = false;
        private CourseDetailTermViewModel _selectedTerm;

        public CourseDetailViewModel(
            IRequestScopeFactory requestScopeFactory,
            IGradingDataService gradingDataService,
            ICourseDataService courseDataService,
            IDataService dataService,
            OptionsSettingsViewModel options
        )
        {
            _requestScopeFactory = requestScopeFactory;
            _gradingDataService = gradingDataService;
            _dataService = dataService;
            _options = options;
        }

        public void Init(IMasterDetail masterDetail, Course course)
        {
            Init(masterDetail);
            _course = course;
            LoadAllTerms();
        }

        public bool ShowAllGrades
        {
            get { return _options.ShowAllGrades; }
            // This writes straight to the shared options, so the setting applies beyond this view.
            set { _options.ShowAllGrades = value; }
        }

        /// <summary>
        /// This is evaluated on each read. UpdateStudents raises its change event after students
        /// change.
        /// </summary>
        public bool HasStudents => _dataService.GetStudents(_course).Any();

        public ObservableCollection<CourseDetailTermViewModel> Terms
        {
            get
            {
                return _terms;
            }
        }

        public ObservableCollection<CourseDetailTermViewModel> LoadedTerms
        {
            get
            {
                if (_hasUnloadedTerms)
                {
                    // While collapsed, every get builds a new one-item collection. Binding targets
                    // get a new instance each time, not updates to _terms.
                    var firstTerm = _terms.First();
                    return new ObservableCollection<CourseDetailTermViewModel>() { firstTerm };
                }

                return _terms;
            }
        }

        public bool HasUnloadedTerms
        {
            get { return _hasUnloadedTerms; }
            set { SetProperty(ref _hasUnloadedTerms, value); }
        }

        public void UpdateGradingKeys()
        {
            foreach (var term in _terms)
            {
                term.UpdateGradingKeys();
            }
        }

        public async Task UpdateStudents()
        {
            foreach (var term in _terms)
            {
                // Terms reload one after another, not in parallel. HasStudents is raised only
                // after all of them finish.
                await term.UpdateStudents();
            }
            OnPropertyChanged(nameof(HasStudents));
        }

        public void UpdateGrades()
        {
            // Cached grading data is invalidated before any term reloads its aggregate, so every
            // term reads fresh data.
            _gradingDataService.Invalidate();
            foreach (var term in _terms)
            {
                term.UpdateGrades();
            }
        }

        public CourseDetailTermViewModel SelectedTerm
        {
            get
            {
                return _selectedTerm;
            }
            set 
            {
                // Null is ignored, so the selection keeps its last term when a binding pushes
                // null, for example while the term list is rebuilt.
                if (value != null)
                {
                    SetProperty(ref _selectedTerm, value);
                }
            }
        }

        public void Update()
        {
            Header.Update();
        }

        public CourseDetailHeaderViewModel Header
        {
            get
            {
                if (_courseDetailHeader == null)
                {
                    _courseDetailHeader = _requestScopeFactory.CreateCourseDetailHeader(_course);
                }
                return _courseDetailHeader;
            }
        }

        private RelayCommand _loadAllTermsCommand;
        public RelayCommand LoadAllTermsCommand
        {
            get
            {
                if (_loadAllTermsCommand == null)
                {
                    _loadAllTermsCommand = new RelayCommand(LoadAllTermsCommandExecute, CanLoadAllTermsCommand);
                }
                return _loadAllTermsCommand;
            }
        }

        private bool CanLoadAllTermsCommand()
        {
            return true;
        }

        private void LoadAllTermsCommandExecute()
        {
            _hasMultipleTerms = _terms.Count > 1;
            HasUnloadedTerms = false;
            // LoadedTerms is computed, so raising its change event here makes views switch from
            // the one-term collection to the full _terms.
            OnPropertyChanged(nameof(LoadedTerms));
        }

        private void LoadAllTerms()
        {
            // This clears the previous collection before it is replaced, so views still bound to
            // the old instance see it empty rather than stale.
            _terms?.Clear();

            var terms = _dataService.GetTerms(_course);

            _terms = new ObservableCollection<CourseDetailTermViewModel>();
            _hasMultipleTerms = terms.Count > 1;
            // With more than one term the view starts collapsed. With a single term every term is
            // already loaded.
            _hasUnloadedTerms = _hasMultipleTerms;
            // Terms are added in reverse of the order GetTerms returns them. LoadedTerms relies on
            // this: when collapsed it shows only _terms.First(), which is the last term GetTerms
            // returned.
            foreach (var term in terms.Reverse())
            {
                var isRunningCourse = term.id == _course.id;
                // Each term gets the same _hasMultipleTerms value, which CanDeleteTerm needs.
                _terms.Add(_requestScopeFactory.CreateCourseDetailTerm(term, isRunningCourse, _hasMultipleTerms));
            }
            // Single throws unless exactly one term has the id of _course, so _course must be one
            // of the terms GetTerms returns for it.
            _selectedTerm = _terms.Single(t => t.IsRunningCourse);

            OnPropertyChanged(nameof(Terms));
            // _selectedTerm is set through its field above, so its change event has to be raised
            // by hand here.
            OnPropertyChanged(nameof(SelectedTerm));
        }
    }
}
