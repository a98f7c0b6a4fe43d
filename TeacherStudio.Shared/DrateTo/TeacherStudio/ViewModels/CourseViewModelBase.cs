using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Newtonsoft.Json;
using TeacherStudio.ServiceInterfaces2;
using ViewModels;
using Json = DrateTo.TeacherStudio.Models.Json;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// View model for one course. It lazily loads students and the agenda, and reacts to messages about
/// students, appointments and course resets.
/// </summary>
public class CourseViewModelBase : ObservableRecipient, INavigationViewModel, IHasMenuItems
{
    private Course _course;

    private readonly IDataService _dataService;

    private readonly INavigationService _navigationService;

    private readonly IDispatcherService _dispatcherService;

    private readonly ITeacherStudioSettingsService _settingsService;

    private readonly IContentDialogService _contentDialogService;

    private readonly IFlyoutService _flyoutService;

    private readonly IPlatformService _platformService;

    private readonly ITileService _tileService;

    private readonly ILoggingService _loggingService;
    
    private readonly IExcelService _excelService;
    
    private readonly IEmailService _emailService;
    
    private readonly IMessageBoxService _messageBoxService;

    private readonly IRequestScopeFactory _requestScopeFactory;

    private readonly ICommandService _commandService;

    private readonly IAssetsService _assetsService;

    private ObservableCollection<StudentInCourseViewModel>? _sortedStudents;

    private ObservableCollection<AppointmentViewModel>? _agendaAppointments;

    private IStorageService? _storageService;

    private ILauncherService? _launcherService;

    private string _displayStudentsCount;

    private string _displayStudentsCountLong;

    private bool _isPrintRunning;

    private bool _isGrading;
    
    private bool _isAddingAttendance;
    
    private bool _isShowingLegend;

    private bool _deleteAllStudents;

    private int? _studentsCount;

    private bool _hasAppointments = true;

    private bool _isShowingStudentPicker;

    private bool _isVisibleInUI;

    private RelayCommand? _addLessonCommand;

    private RelayCommand? _showHideCommand;

    private RelayCommand<object>? _addStudentCommand;

    private RelayCommand? _exportToExcelCommand;
    
    private RelayCommand? _showPrintPreviewCommand;

    private RelayCommand? _pinToStartCommand;

    private RelayCommand? _unpinCommand;

    private RelayCommand? _sendMailToAllStudentsCommand;

    private RelayCommand? _showAttendanceLegendCommand;
    
    private RelayCommand? _editTreeCommand;

    private RelayCommand? _addGradeCommand;
    
    private RelayCommand? _addAttendanceCommand;

    private RelayCommand? _showCommand;

    private RelayCommand<object>? _showDeleteFlyoutCommand;

    private RelayCommand? _deleteCommand;

    private RelayCommand<AppointmentViewModel?>? _showNextAppointmentCommand;

    private RelayCommand<AppointmentViewModel?>? _showPreviousAppointmentCommand;

    private RelayCommand? _continueCourseCommand;

    private RelayCommand? _chooseTermCommand;

    private RelayCommand? _showDeleteTermFlyoutCommand;

    private RelayCommand? _showImportStudentDialogCommand;

    private RelayCommand? _editSeatingPlanCommand;

    private RelayCommand? _editSeatingPlanOptionsCommand;

    public CourseViewModelBase(IDataService dataService,
                               INavigationService navigationService,
                               IDispatcherService dispatcherService,
                               ITeacherStudioSettingsService settingsService,
                               ILauncherService launcherService,
                               IStorageService storageService,
                               IContentDialogService contentDialogService,
                               IFlyoutService flyoutService,
                               IPlatformService platformService,
                               ITileService tileService,
                               ILoggingService loggingService,
                               IExcelService excelService,
                               IEmailService emailService,
                               IMessageBoxService messageBoxService,
                               IRequestScopeFactory requestScopeFactory,
                               ICommandService commandService,
                               IAssetsService assetsService)
    {
        _dataService = dataService;
        _navigationService = navigationService;
        _dispatcherService = dispatcherService;
        _settingsService = settingsService;
        _launcherService = launcherService;
        _storageService = storageService;
        _contentDialogService = contentDialogService;
        _flyoutService = flyoutService;
        _platformService = platformService;
        _tileService = tileService;
        _loggingService = loggingService;
        _excelService = excelService;
        _emailService = emailService;
        _messageBoxService = messageBoxService;
        _requestScopeFactory = requestScopeFactory;
        _commandService = commandService;
        _assetsService = assetsService;

        RegisterMessages();
    }

    /// <summary>
    /// These messenger handlers keep the view model in step with changes made elsewhere in the app.
    /// </summary>
    protected virtual void RegisterMessages()
    {
        Messenger.Register<StudentChangedMessage>(this, (r, m) => { StudentChanged(m); });

        Messenger.Register<StudentNameSortingChangedMessage>(this, (r, m) => { StudentNameSortingChangedMessageReceived(m); });

        Messenger.Register<ResetCourseMessage>(this, (r, m) => { ResetCourseMessageReceived(m); });

        Messenger.Register<CourseAppointmentsChangedMessage>(this, (r, m) => { OnCourseAppointmentsChangedMessageReceived(m); });

        Messenger.Register<ResetAppointmentMessage>(this, (r, m) => { ResetAppointmentMessage(m); });
    }

    /// <summary>
    /// Resets only the agenda items whose id matches the message; grades are reset as the message
    /// asks.
    /// </summary>
    protected virtual void ResetAppointmentMessage(ResetAppointmentMessage msg)
    {
        if (AgendaAppointments is not null && AgendaAppointments is not null)
        {
            foreach (AppointmentViewModel appointment in AgendaAppointments)
            {
                if (appointment.Appointment.id == msg.Appointment.id)
                {
                    appointment.Reset(false, msg.ResetGrades);
                }
            }
        }
    }

    /// <summary>
    /// This must run before any member that reads _course. It also sets the initial visibility.
    /// </summary>
    public void Init(Course course)
    {
        _course = course;

        UpdateVisibility();
    }

    public string Subtitle
        => DisplayId;

    public string Initials
        => string.Empty;

    public object ImageSource => null;

    public List<TabItemViewModel> CourseTabItems
    {
        get
        {
            return new List<TabItemViewModel>
            {
                new TabItemViewModel { Text = Resources.Agenda, Icon = "\uE713" },
                new TabItemViewModel { Text = Resources.Courses, Icon = "\uE713" },
                new TabItemViewModel { Text = Resources.Students, Icon = "\uE713" }
            };
        }
    }

    public string ShowHideText => IsHidden ? Resources.UnhideCourse : Resources.HideCourse;

    public bool IsHidden => _course.isHidden;

    public float Opacity => IsHidden ? 0.5f : 1.0f;

    public bool IsVisibleInUI
    {
        get =>_isVisibleInUI;
        set => SetProperty(ref _isVisibleInUI, value);
    }

    public bool IsShowingLegend
    {
        get => _isShowingLegend;
        set
        {
            SetProperty(ref _isShowingLegend, value);
            // The legend command's CanExecute reads this flag, so it is re-evaluated on every
            // change.
            ShowAttendanceLegendCommand.NotifyCanExecuteChanged();
        }
    }

    protected IPlatformService PlatformService => _platformService;

    protected IFlyoutService FlyoutService => _flyoutService;

    protected IContentDialogService ContentDialogService => _contentDialogService;

    public bool HasAppointments => _hasAppointments;

    public ObservableCollection<AppointmentViewModel>? AgendaAppointments
    {
        get => _agendaAppointments;
        set => SetProperty(ref _agendaAppointments, value);
    }
        
    public Course Course => _course;

    protected IDataService DataService => _dataService;

    protected IRequestScopeFactory RequestScopeFactory => _requestScopeFactory;
        
    /// <summary>
    /// Each read creates a new view model for the course.
    /// </summary>
    public AddStudentToCourseViewModel AddStudentToCourse => _requestScopeFactory.CreateAddStudentToCourse(_course);

    public ObservableCollection<StudentInCourseViewModel> Students
    {
        get
        {
            if (_sortedStudents is null)
            {
                // Built lazily on first read and ordered by the name, id and gender sort settings.
                _sortedStudents = new ObservableCollection<StudentInCourseViewModel>(_dataService.GetStudents(_course)
                                                                                                 .OrderBy(student => student, new StudentComparer(_settingsService.SortByFirstName, _settingsService.SortByIdFirst, (Models.GenderSortingStrategy)_settingsService.GenderSortingStrategy))
                                                                                                 .Select(student => _requestScopeFactory.CreateStudentInCourse(student, _course)));
            }

            return _sortedStudents;
        }
    }

    public virtual string Color
        => !string.IsNullOrEmpty(Course.courseColor) ? Course.courseColor : "#FFFFFF";

    public string Title => Course.title;

    public string NavBarColor => Color;

    /// <summary>
    /// "Title - Id" when an id exists, the title alone otherwise, and UnknownName when both are
    /// empty. For example, "Physics" with id "9b" gives "Physics - 9b".
    /// </summary>
    public virtual string DisplayLongTitle { get { if (string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(Id)) return Resources.UnknownName;
                                                   if (!string.IsNullOrEmpty(Id)) return Title + " - " + Id;
                                                   return Title; } }

    public virtual string DisplayTitle => Title;

    public string DisplayId => Id;

    /// <summary>
    /// Shows "from - until", or just the side that is known. Empty when neither date is known.
    /// </summary>
    public string DisplayPeriod
    {
        get
        {
            string result = string.Empty;

            _dataService.GetPeriod(_course, out var from, out var until);

            if (from is not null)
            {
                result = from.Value.ToDayStringLong();
            }

            if (until is not null)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += " - ";
                }

                result += until.Value.ToDayStringLong();
            }

            return result;
        }
    }

    public string DisplayTermTitle
    {
        get
        {
            // The last term is labeled as the current one; earlier terms show their date range.
            if (!_dataService.IsLastTerm(_course))
            {
                return DisplayPeriod;
            }

            return Resources.CourseTermCurrent;
        }
    }

    public string DisplayCourseTermTitle
        => DisplayTitle + " - " + DisplayTermTitle;

    public virtual string DisplayCourseTermTitleShort { get { string result = DisplayTitle;
                                                              if (_dataService.HasTerms(_course)) result += " - " + DisplayTermTitle;
                                                              return result; } }

    public string Id => _course.courseId;

    public bool HasTitle
        => !string.IsNullOrEmpty(Title);

    public bool HasId => !string.IsNullOrEmpty(Id);

    public bool HasStudents => _dataService.GetStudents(_course).Count() > 0;

    public EditCourseViewModel EditCourse => _requestScopeFactory.CreateCourseEdit(_course);

    public string DeleteMessage => string.Format(Resources.DeleteCourseMessage, DisplayTitle);

    public bool HasGradeTree => _dataService.GetFinalScoreCriteria(_course) is not null;

    public bool HasStudentsAndGradeTree => HasStudents && HasGradeTree;

    public string DisplayStudentsCount
    {
        get
        {
            LoadStudentCount();

            return _displayStudentsCount;
        }
    }

    public string DisplayStudentsCountLong
    {
        get
        {
            LoadStudentCount();

            return _displayStudentsCountLong;
        }
    }

    public bool IsPrintRunning
    {
        get => _isPrintRunning;
        set => SetProperty(ref _isPrintRunning, value);
    }

    public bool HasMultipleTerms => _dataService.GetTerms(_course).Count > 1;

    /// <summary>
    /// Each read creates new view models for all terms.
    /// </summary>
    public ObservableCollection<CourseViewModel> Terms => new ObservableCollection<CourseViewModel>(_dataService.GetTerms(_course).Select(course => _requestScopeFactory.CreateCourse(course)));

    /// <summary>
    /// The tile id embeds the course's database id. Course id 42 gives "SecondaryCourseTile___42".
    /// The same string is passed as the tile's id and its arguments.
    /// </summary>
    private string SecondaryTileId => "SecondaryCourseTile___" + _course.id.ToString();

    public bool SecondaryTileIsPinned
    {
        get { return _tileService.IsPinned(SecondaryTileId); }
    }

    public bool IsGrading
    {
        get => _isGrading;
        set
        {
            SetProperty(ref _isGrading, value);
            // AddGrade's CanExecute reads this flag, so it is re-evaluated on every change.
            AddGradeCommand.NotifyCanExecuteChanged();
        }
    }
    
    public bool IsAddingAttendance
    {
        get => _isAddingAttendance;
        set
        {
            SetProperty(ref _isAddingAttendance, value);
            // AddAttendance's CanExecute reads this flag, so it is re-evaluated on every change.
            AddAttendanceCommand.NotifyCanExecuteChanged();
        }
    }

    public bool DeleteAllStudents
    {
        get => _deleteAllStudents;
        set => SetProperty(ref _deleteAllStudents, value);
    }

    public RelayCommand? AddLessonCommand => _addLessonCommand ??= new RelayCommand(AddLessonCommandExecute);

    private async void AddLessonCommandExecute()
    {
        await Commands.AddLessonCommand(_navigationService, _requestScopeFactory, _contentDialogService, CalendarMode.Nav, DateTime.Today, _course);
    }

    public RelayCommand? ShowHideCommand => _showHideCommand ??= new RelayCommand(ShowHideCommandExecute);

    private async void ShowHideCommandExecute()
    {
        await ToggleCourseIsHidden();
        OnPropertyChanged(nameof(IsHidden));
        OnPropertyChanged(nameof(Opacity));
        UpdateVisibility();
        Messenger.Send(new ShowHideCourseMessage(_course));
    }

    public RelayCommand<object>? AddStudentCommand => _addStudentCommand ??= new RelayCommand<object>(AddStudentCommandExecute);

    private async void AddStudentCommandExecute(object frameworkElement)
    {
        await Commands.AddStudentCommandExecute(_requestScopeFactory.CreateAddStudentToCourse(_course), _contentDialogService, _platformService, _flyoutService, frameworkElement);
    }
    
    public RelayCommand? ExportToExcelCommand => _exportToExcelCommand ??= new RelayCommand(ExportToExcelCommandExecute, CanShowPrintPreviewCommand);

    private async void ExportToExcelCommandExecute()
    {
        var viewModel = _requestScopeFactory.CreateExportToExcel(this);

        await _contentDialogService.ShowAsync(viewModel,
                                              Resources.ExportToExcel,
                                              "ExportCourseToExcelTemplate",
                                              Resources.Export,
                                              viewModel.ConfirmExportToExcelCommand,
                                              Resources.Cancel,
                                              viewModel.CancelCommand,
                                              null,
                                              null,
                                              "",
                                              true);
    }

    public RelayCommand? ShowPrintPreviewCommand => _showPrintPreviewCommand ??= new RelayCommand(ShowPrintPreviewCommandExecute, CanShowPrintPreviewCommand);

    private bool CanShowPrintPreviewCommand()
    {
        return !IsPrintRunning;
    }

    /// <summary>
    /// Builds a self-contained HTML report. Course data and options are serialized to JSON and
    /// substituted into placeholders in Data/template.html.
    /// </summary>
    private async void ShowPrintPreviewCommandExecute()
    {
        // IsPrintRunning disables this command and Excel export while the report is being built.
        IsPrintRunning = true;

        string template = await _assetsService.ReadTextFromFileAsync(@"Data/template.html");

        var jsonCourse = new Json.Course();

        jsonCourse.title = DisplayTitle;

        foreach (var viewModel in Students)
        {
            // Attendances are loaded before the counts below are read, because the counts derive
            // from them.
            await viewModel.LoadAttendances();

            Json.Student jsonStudent = new Json.Student();

            jsonStudent.name = viewModel.DisplayName;

            jsonStudent.picture = viewModel.Student.picture;

            jsonStudent.attendances.excuse = viewModel.MissingWithExcuseCount;

            jsonStudent.attendances.noexcuse = viewModel.MissingNoExcuseCount;

            jsonStudent.attendances.late = viewModel.LateCount;

            jsonStudent.attendances.lateexcuse = viewModel.LateExcusedCount;

            jsonStudent.attendances.homework = viewModel.NoHomeworkCount;

            jsonStudent.attendances.material = viewModel.NoMaterialCount;

            foreach (var grade in viewModel.EditGradingTree.AllGradingCategoriesFlat)
            {
                // A DisplayGrade of "-" marks a category without a grade. Such categories are left
                // out of the report.
                if (grade.Grade.DisplayGrade != "-")
                {
                    Json.Grade newGrade = new Json.Grade();

                    newGrade.title = grade.DisplayTitle;

                    newGrade.grade = grade.Grade.DisplayGrade;

                    jsonStudent.grades.Add(newGrade);
                }
            }

            foreach (var remark in viewModel.Remarks.Remarks)
            {
                var newRemark = new Json.Remark();

                newRemark.appointment = remark.Appointment.Appointment.ToJsonAppointment();

                var Attendance = remark.Attendance;

                newRemark.late = Attendance.IsLate;
                newRemark.lateexcuse = Attendance.IsLateExcused;
                newRemark.excuse = Attendance.IsExcused;
                newRemark.noexcuse = Attendance.IsMissingWithoutExcuse;
                newRemark.homework = Attendance.IsHomeworkMissing;
                newRemark.material = Attendance.IsMaterialMissing;

                newRemark.remarks = Attendance.Remarks;

                jsonStudent.remarks.Add(newRemark);
            }

            jsonCourse.students.Add(jsonStudent);
        }

        // Appointments may not have been loaded yet if the agenda was never shown, so they are
        // loaded on demand.
        if (AgendaAppointments is null)
        {
           await LoadAgendaAppointments();
        }

        foreach (var appointment in AgendaAppointments)
        {
            jsonCourse.appointments.Add(appointment.Appointment.ToJsonAppointment());
        }

        string JSONString = JsonConvert.SerializeObject(jsonCourse);

        string document = template.Replace("{coursedata:placeholder}", JSONString);

        // The template's own print button is shown only on UWP, where the file opens outside the
        // app. Other platforms print from the in-app preview.
        Json.Options options = new Json.Options() { showPrintButton = _platformService.IsUWP };
        string optionString = JsonConvert.SerializeObject(options);
        document = document.Replace("{optionsdata:placeholder}", optionString);

        // The file name is today's date as yyyyMMdd, an underscore, the cleaned course title and
        // ".html". A course titled "Math" gives "yyyyMMdd_Math.html" with today's digits.
        string fileName = DateTime.Today.ToString("yyyyMMdd") + "_" + StringExtensions.CleanFileName(_course.title) + ".html";
        if (_platformService.IsUWP)
        {
            if (_storageService is IDownloadFolder downloadFolder)
            {
                // On iOS the file goes into an "Html" subfolder of Downloads; elsewhere it goes
                // directly into Downloads.
                var archiveFile = await downloadFolder.CreateFileInDownloads(_platformService.IsiOs ? "Html" : string.Empty, fileName);

                await archiveFile.WriteTextAsync(document);

                await _launcherService.LaunchFileAsync(archiveFile);
            }
            else
            {
                throw new NotSupportedException("Kein Zugriff auf Downloads-Ordner möglich");
            }
        }
        else
        {
            // The document and the file name travel as one navigation parameter joined by "___",
            // which the preview page splits apart.
            _navigationService.Navigate("Views.CoursePrintPreviewView", document + "___" + fileName);
        }

        IsPrintRunning = false;
    }

    public RelayCommand? PinToStartCommand => _pinToStartCommand ??= new RelayCommand(PinToStartCommandExecute, CanPinToStartCommand);

    private bool CanPinToStartCommand()
    {
        return !SecondaryTileIsPinned;
    }

    private async void PinToStartCommandExecute()
    {
        var logo = new Uri("ms-appx:///Assets/CourseSecondaryTileSquare150x150.png");
        var smallLogo = new Uri("ms-appx:///Assets/CourseSecondaryTileWide310x150.png");

        // The tile takes the course color as its background. The pinned state is re-read
        // afterwards and Unpin is re-evaluated, because both depend on the tile service.
        await _tileService.PinToStart(SecondaryTileId, DisplayTitle, SecondaryTileId, logo, smallLogo, _course.courseColor);

        OnPropertyChanged(nameof(SecondaryTileIsPinned));
        UnpinCommand.NotifyCanExecuteChanged();
    }

    public RelayCommand? UnpinCommand => _unpinCommand ??= new RelayCommand(UnpinCommandExecute, CanUnpinCommand);

    private bool CanUnpinCommand()
    {
        return SecondaryTileIsPinned;
    }

    private async void UnpinCommandExecute()
    {
        // After unpinning, PinToStart becomes available again through its CanExecute on
        // SecondaryTileIsPinned.
        await _tileService.Unpin(SecondaryTileId);

        OnPropertyChanged(nameof(SecondaryTileIsPinned));
        PinToStartCommand.NotifyCanExecuteChanged();
    }

    public RelayCommand? SendMailToAllStudentsCommand => _sendMailToAllStudentsCommand ??= new RelayCommand(SendMailToAllStudentsCommandExecute);

    private async void SendMailToAllStudentsCommandExecute()
    {
        Exception? mailException = null;
        int exceptionCode = 0;
        // Only each student's first email contact is used, with surrounding whitespace trimmed.
        // Students without one, or with an empty one, are skipped.
        var addresses = from student in Students
                        let contact = student.EmailContacts.FirstOrDefault()
                        where contact is not null && !string.IsNullOrEmpty(contact.ContactContent)
                        select contact.ContactContent.Trim();
        var addressArray = addresses.ToArray();
        // With no addresses at all, the user is told and the mail service is never called.
        if (addressArray.Length == 0)
        {
            await _messageBoxService.ShowAsync(Resources.NoStudentsWithEmailAddresses, Resources.SendingOfMailNotPossible);
            return;
        }
        try
        {
            await _emailService.Send(addressArray);
        }
        catch (LauncherServiceNotInstalledException ex1)
        {
            mailException = ex1;
            exceptionCode = 1;
        }
        catch (Exception ex2)
        {
            mailException = ex2;
            exceptionCode = 2;
        }

        // Code 0 means the send succeeded and nothing is shown. Code 1 means no mail client is
        // installed. Code 2 covers any other failure.
        switch (exceptionCode)
        {
            case 1:
                await _messageBoxService.ShowAsync(Resources.NoEmailClientInstalled, Resources.SendEmailFailed);
                break;
            case 2:
            {
                // On a general failure the addresses are listed one per line in the message, so
                // the user can still copy them.
                var builder = new StringBuilder();
                foreach (var address in addressArray)
                {
                    builder.AppendLine(address);
                }

                await _messageBoxService.ShowAsync($"{Resources.MailSendAdressesError}\n\n{builder}\n\n{mailException.Message}", Resources.SendEmailFailed);
                break;
            }
        }
    }

    public RelayCommand? ShowAttendanceLegendCommand => _showAttendanceLegendCommand ??= new RelayCommand(ShowAttendanceLegendCommandExecute, CanShowAttendanceLegendCommand);

    private bool CanShowAttendanceLegendCommand()
    {
        return !_isShowingLegend;
    }

    private async void ShowAttendanceLegendCommandExecute()
    {
        IsShowingLegend = true;

        await ShowAttendanceLegendDialog();

        IsShowingLegend = false;
    }

    private async Task ShowAttendanceLegendDialog()
    {
        await _contentDialogService.ShowAsync(this,
                                              Resources.AttendanceLegend,
                                              "AttendanceLegendTemplate",
                                              Resources.Close,
                                              null,
                                              string.Empty,
                                              null,
                                              null,
                                              null,
                                              "");
    }

    public RelayCommand EditTreeCommand => _editTreeCommand ??= new RelayCommand(EditTreeCommandExecute);

    private void EditTreeCommandExecute()
    {
        _navigationService.NavigateToCourse(_course, "Views.GradingTreeView");
    }

    public RelayCommand? AddGradeCommand => _addGradeCommand ??= new RelayCommand(AddGradeCommandExecute, CanAddGradeCommand);

    private bool CanAddGradeCommand()
    {
        return !_isGrading;
    }

    protected virtual AddGradeDialogViewModel CreateAddGradeDialog()
    {
        return _requestScopeFactory.CreateAddGradeDialog(Course);
    }

    protected async Task ShowAddGradeDialog()
    {
        IsGrading = true;

        var viewModel = CreateAddGradeDialog();

        await _contentDialogService.ShowAsync(viewModel,
                                              Resources.GradeNow,
                                              "AddGradeDialogTemplate",
                                              Resources.GradeNow,
                                              viewModel.SaveCommand,
                                              Resources.Cancel,
                                              viewModel.CancelSaveCommand,
                                              null,
                                              null,
                                              "");

        IsGrading = false;
    }

    protected virtual async void AddGradeCommandExecute()
    {
        await ShowAddGradeDialog();
    }
    
    public RelayCommand? AddAttendanceCommand => _addAttendanceCommand ??= new RelayCommand(AddAttendanceCommandExecute, CanAddAttendanceCommand);

    private bool CanAddAttendanceCommand()
    {
        return !_isAddingAttendance;
    }

    private async Task ShowAddAttendanceDialog()
    {
        var viewModel = _requestScopeFactory.CreateAddAttendanceDialog(Course);

        await _contentDialogService.ShowAsync(viewModel,
                                              Resources.EnterAttendance,
                                              "AddAttendanceDialogTemplate",
                                              Resources.Enter,
                                              viewModel.SaveCommand,
                                              Resources.Cancel,
                                              viewModel.CancelSaveCommand,
                                              null,
                                              null,
                                              "");
    }

    private async void AddAttendanceCommandExecute()
    {
        IsAddingAttendance = true;

        await ShowAddAttendanceDialog();

        IsAddingAttendance = false;
    }

    public RelayCommand ShowCommand => _showCommand ??= new RelayCommand(showCommandExecute);

    private void showCommandExecute()
    {
        _navigationService.NavigateToCourse(_course);
    }

    public RelayCommand<object>? ShowDeleteFlyoutCommand => _showDeleteFlyoutCommand ??= new RelayCommand<object>(ShowDeleteFlyoutCommandExecute);

    private async void ShowDeleteFlyoutCommandExecute(object frameworkElement)
    {
        await _contentDialogService.ShowAsync(this,
                                              Resources.DeleteCourseHeader,
                                              "DeleteCourseTemplate",
                                              Resources.Delete,
                                              DeleteCommand,
                                              Resources.Cancel,
                                              null,
                                              null,
                                              null,
                                              "");
    }

    public RelayCommand DeleteCommand => _deleteCommand ??= new RelayCommand(deleteCommandExecute);

    private void deleteCommandExecute()
    {
        var s = _commandService.DeleteCourse(_course.id, _deleteAllStudents);

        // The "CourseDeleted" token lets receivers tell this message apart from other Course
        // messages.
        Messenger.Send(_course, "CourseDeleted");

        Messenger.Send(new UpdateScheduleMessage());

        // The app returns to the home page unless it is already there.
        if (!_navigationService.IsCurrentPage("Views.HomeView"))
        {
            _navigationService.NavigateTo("Views.HomeView");
        }
    }

    public RelayCommand<AppointmentViewModel?>? ShowNextAppointmentCommand => _showNextAppointmentCommand ??= new RelayCommand<AppointmentViewModel?>(ShowNextAppointmentCommandExecute, CanShowNextAppointmentCommand);

    private bool CanShowNextAppointmentCommand(AppointmentViewModel? appointment)
    {
        if (appointment == null || AgendaAppointments == null)
        {
            return false;
        }

        if (AgendaAppointments.Count == 0)
        {
            return false;
        }

        // The command is enabled while the given appointment is not the last entry in the sorted
        // agenda.
        return AgendaAppointments.FindIndex(Appointment_ => Appointment_.Appointment.id == appointment.Appointment.id) < AgendaAppointments.Count - 1;
    }

    private void ShowNextAppointmentCommandExecute(AppointmentViewModel? appointment)
    {
        // This relies on CanShowNextAppointmentCommand having passed, so the incremented index is
        // inside the list.
        var appointmentIndex = AgendaAppointments.FindIndex(Appointment_ => Appointment_.Appointment.id == appointment.Appointment.id);
        appointmentIndex++;
        var nextAppointment = AgendaAppointments.ElementAt(appointmentIndex);

        Messenger.Send(new SelectAppointmentMessage(nextAppointment.Appointment));
    }

    public RelayCommand<AppointmentViewModel?>? ShowPreviousAppointmentCommand => _showPreviousAppointmentCommand ??= new RelayCommand<AppointmentViewModel?>(ShowPreviousAppointmentCommandExecute, CanShowPreviousAppointmentCommand);

    private bool CanShowPreviousAppointmentCommand(AppointmentViewModel? appointment)
    {
        if (appointment == null || AgendaAppointments == null)
        {
            return false;
        }

        // The command is enabled only when the appointment sits after the first entry. An index of
        // 0 (the first entry) or -1 (not found) disables it.
        return AgendaAppointments.FindIndex(Appointment_ => Appointment_.Appointment.id == appointment.Appointment.id) > 0;
    }

    private void ShowPreviousAppointmentCommandExecute(AppointmentViewModel? appointment)
    {
        // This relies on CanShowPreviousAppointmentCommand, so the index is at least 1 before it
        // is decremented.
        var appointmentIndex = AgendaAppointments.FindIndex(Appointment_ => Appointment_.Appointment.id == appointment.Appointment.id);
        appointmentIndex--;
        var previousAppointment = AgendaAppointments.ElementAt(appointmentIndex);

        Messenger.Send(new SelectAppointmentMessage(previousAppointment.Appointment));
    }

    public RelayCommand? ContinueCourseCommand => _continueCourseCommand ??= new RelayCommand(ContinueCourseCommandExecute, CanContinueCourseCommand);

    private bool CanContinueCourseCommand()
    {
        // A course can be continued only from its last term and only once it has appointments.
        return _dataService.IsLastTerm(_course) && _dataService.HasAppointments(_course);
    }

    private async Task ShowContinueCourseDialog()
    {
        var continueCourseViewModel = _requestScopeFactory.CreateContinueCourse(_course);
        var result = await _contentDialogService.ShowConfirmationDialog(Resources.ContinueCourse, Resources.ContinueCourseDescription, Resources.ContinueCourseButtonCommand, Resources.Cancel);

        if (result == DialogResult.Primary)
        {
            // The new term is opened fresh, and listeners are told that the term list changed.
            var newCourse = await _commandService.ContinueCourse(_course.id);

            _navigationService.NavigateToCourse(newCourse, switchTo: true);

            Messenger.Send(new TermsChangedMessage());
        }
    }

    private async void ContinueCourseCommandExecute()
    {
        await ShowContinueCourseDialog();
    }

    public RelayCommand? ChooseTermCommand => _chooseTermCommand ??= new RelayCommand(ChooseTermCommandExecute, CanChooseTerm);

    private bool CanChooseTerm()
    {
        return HasMultipleTerms;
    }

    private async void ChooseTermCommandExecute()
    {
        var viewModel = RequestScopeFactory.CreateChooseTerm(_course);
        await _contentDialogService.ShowAsync(viewModel,
                                              Resources.ChooseTerm,
                                              "ChooseTermTemplate",
                                              Resources.Choose,
                                              viewModel.ConfirmCommand,
                                              Resources.Cancel,
                                              null);
    }

    public RelayCommand? ShowDeleteTermFlyoutCommand => _showDeleteTermFlyoutCommand ??= new RelayCommand(ShowDeleteTermFlyoutCommandExecute, CanShowDeleteTermFlyout);

    private bool CanShowDeleteTermFlyout()
    {
        // Only the last term can be deleted, and only when another term would remain.
        return HasMultipleTerms && _dataService.IsLastTerm(_course);
    }

    private async void ShowDeleteTermFlyoutCommandExecute()
    {
        var result = await _contentDialogService.ShowConfirmationDialog(Resources.DeleteTerm, string.Format(Resources.DeleteTermDescription, DisplayCourseTermTitle), Resources.Delete, Resources.Cancel);

        if (result == DialogResult.Primary)
        {
            // The root course is fetched before the delete, because the current term no longer
            // exists afterwards. Navigation then goes to the last remaining term.
            var rootCourse = _dataService.GetRootCourse(_course);
            await _commandService.DeleteTerm(_course.id);
            var terms = _dataService.GetTerms(rootCourse);

            _navigationService.NavigateToCourse(terms.Last(), switchTo: true);

            Messenger.Send(new TermsChangedMessage());
        }
    }

    public RelayCommand? ShowImportStudentDialogCommand => _showImportStudentDialogCommand ??= new RelayCommand(ShowImportStudentDialogCommandExecute, CanShowImportStudentDialog);

    private bool CanShowImportStudentDialog()
    {
        return !_isShowingStudentPicker;
    }

    private async Task ShowStudentsPickerDialog()
    {
        // The flag and the notification block a second picker while one is open. The finally block
        // re-enables the command even if an import throws.
        _isShowingStudentPicker = true;

        try
        {
            ShowImportStudentDialogCommand.NotifyCanExecuteChanged();

            var viewModel = _requestScopeFactory.CreateStudentsPicker();

            var result = await _contentDialogService.ShowAsync(viewModel,
                                                               Resources.ImportStudents,
                                                               "StudentsPickerTemplate",
                                                               Resources.Choose,
                                                               viewModel.SaveCommand,
                                                               Resources.Cancel,
                                                               null);

            if (result == DialogResult.Primary)
            {
                // Change messages are collected first and sent only after the import calls have
                // finished.
                var messagesToSend = new List<(Course course, Student student)>();

                // Name mode imports the individually selected students. Course mode imports every
                // student of the chosen course.
                switch (viewModel.ImportMode.ToStudentImportMode())
                {
                    case StudentImportMode.Name:
                    {
                        var result1 = await _commandService.AddStudentsToCourse(_course.id, viewModel.SelectedStudents.Select(student => student.Student.id).ToList());

                        messagesToSend.AddRange(result1);

                        break;
                    }
                    case StudentImportMode.Course:
                    {
                        var result2 = await _commandService.AddStudentsToCourse(_course.id, viewModel.SelectedCourse.Students.Select(student => student.Student.id).ToList());

                        messagesToSend.AddRange(result2);

                        break;
                    }
                }

                foreach (var messageToSend in messagesToSend)
                {
                    Messenger.Send(new StudentChangedMessage(messageToSend.student, messageToSend.course, StudentChange.Added));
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

    public RelayCommand EditSeatingPlanCommand => _editSeatingPlanCommand ??= new RelayCommand(EditSeatingPlanCommandExecute);

    private void EditSeatingPlanCommandExecute()
    {
        _navigationService.Navigate("Views.EditSeatingPlanView", _course.id);
    }

    public RelayCommand EditSeatingPlanOptionsCommand => _editSeatingPlanOptionsCommand ??= new RelayCommand(EditSeatingPlanOptionsCommandExecute);

    private async void EditSeatingPlanOptionsCommandExecute()
    {
        await _contentDialogService.ShowAsync(null,
                                              Resources.SeatingPlanOptions,
                                              "SeatingPlanOptionsTemplate",
                                              Resources.Close,
                                              null);
    }

    public List<MenuItemViewModel> GetMenuItems()
    {
        return new List<MenuItemViewModel>
        {
            new MenuItemViewModel(Resources.ChooseTerm, ChooseTermCommand),
            new MenuItemViewModel(Resources.ContinueCourse, ContinueCourseCommand),
            new MenuItemViewModel(Resources.DeleteTerm, ShowDeleteTermFlyoutCommand),
            new MenuItemSeparatorViewModel(),
            new MenuItemViewModel(Resources.ExportToExcel, ExportToExcelCommand),
            new MenuItemSeparatorViewModel(),
            new MenuItemViewModel(Resources.SendMailToCourse, SendMailToAllStudentsCommand),
        };
    }

    private void StudentChanged(StudentChangedMessage studentChanged)
    {
        // Messages for other courses, or with no course, are ignored.
        if (studentChanged.Course?.id == _course.id)
        {
            switch (studentChanged.Change)
            {
                case StudentChange.Added:
                    OnPropertyChanged(nameof(HasStudents));

                    // A student is inserted only when the list has already been built. If it has
                    // not, the lazy getter will read the student from the data service. The id
                    // check keeps a repeated Added message from adding the same student twice.
                    if (_sortedStudents is not null && !_sortedStudents.Any(student => student.Student.id == studentChanged.Student.id))
                    {
                        // This uses the same three sort settings as the StudentComparer in the
                        // getter, so an inserted student lands where a full rebuild would put it.
                        Students.InsertSorted(new StudentViewModelComparer(_settingsService.SortByFirstName, _settingsService.SortByIdFirst, _settingsService.GenderSortingStrategy), _requestScopeFactory.CreateStudentInCourse(studentChanged.Student, _course));
                    }

                    OnPropertyChanged(nameof(Students));
                    UpdateStudentCountDisplay(Students.Count);
                    break;

                case StudentChange.Removed:
                    OnPropertyChanged(nameof(HasStudents));

                    if (_sortedStudents is not null)
                    {
                        // If the student is not found, the list is left unchanged and only the
                        // count is refreshed.
                        var motherViewModel = _sortedStudents.FirstOrDefault(student => student.Student.id == studentChanged.Student.id);
                        
                        if (motherViewModel is not null)
                        {
                            Students.Remove(motherViewModel);
                        }
                    }

                    OnPropertyChanged(nameof(Students));
                    UpdateStudentCountDisplay(Students.Count);
                    break;
            }
        }
    }

    private void StudentNameSortingChangedMessageReceived(StudentNameSortingChangedMessage obj)
    {
        if (_sortedStudents is not null)
        {
            // The list is cleared and then dropped so the Students getter rebuilds it with the new
            // sort settings on the next read.
            _sortedStudents.Clear();
            _sortedStudents = null;

            OnPropertyChanged(nameof(Students));
        }
    }

    private void ResetCourseMessageReceived(ResetCourseMessage msg)
    {
        Course newCourse = msg.Course;

        // Only messages for this course's id apply. Only title, courseId and courseColor are
        // copied onto the existing Course instance, so bindings that hold it stay valid.
        if (newCourse.id == Course.id)
        {
            // copy properties from newCourse
            Course.title = newCourse.title;
            Course.courseId = newCourse.courseId;
            Course.courseColor = newCourse.courseColor;

            Update();
        }
    }

    public void Update()
    {
        // HasAppointments reads true until the reload below finishes and stores the real value.
        _hasAppointments = true;

        LoadAgendaAppointments();

        // Change notifications go through the dispatcher so bindings update on the UI thread,
        // whatever thread Update was called from.
        _dispatcherService.BeginInvoke(() =>
        {
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(DisplayTitle));
            OnPropertyChanged(nameof(DisplayId));
            OnPropertyChanged(nameof(Color));
            ContinueCourseCommand.NotifyCanExecuteChanged();
        });
    }

    private void OnCourseAppointmentsChangedMessageReceived(CourseAppointmentsChangedMessage msg)
    {
        if (msg.Course.id == Course.id)
        {
            LoadAgendaAppointments();
        }
    }

    /// <summary>
    /// Replaces the whole agenda list, numbers it, then announces it. The Previous/Next commands
    /// are re-evaluated at the end because their CanExecute reads this list.
    /// </summary>
    public async Task LoadAgendaAppointments()
    {
        AgendaAppointments = await GetAgendaAppointmentsAsync();

        // Index is 1-based for display, so the first appointment shows as 1 and the third as 3.
        for (int i = 0; i < AgendaAppointments.Count; i++)
        {
            AgendaAppointments[i].Index = i + 1;
        }

        Messenger.Send(this, "AppointmentsLoaded");

        OnPropertyChanged(nameof(HasAppointments));

        ShowPreviousAppointmentCommand.NotifyCanExecuteChanged();
        ShowNextAppointmentCommand.NotifyCanExecuteChanged();
    }

    private async Task<ObservableCollection<AppointmentViewModel>> GetAgendaAppointmentsAsync()
    {
        var result = new List<AppointmentViewModel>();

        await Task.Run(() =>
        {
            IList<Appointment> appointments = DataService.GetAppointments(Course, true);
            Dictionary<int, AppointmentRule> rulesDictionary = new Dictionary<int, AppointmentRule>();

            foreach (var appointment in appointments)
            {
                AppointmentRule rule = null;
                // Rules are cached per appointmentruleFK, so appointments that share a rule fetch
                // it only once per load. For example, ten appointments on two rules cost two
                // GetAppointmentRule calls.
                bool success = rulesDictionary.TryGetValue(appointment.appointmentruleFK, out rule);
                if (!success)
                {
                    rule = DataService.GetAppointmentRule(appointment);
                    rulesDictionary.Add(appointment.appointmentruleFK, rule);
                }
                var appointmentViewModel = RequestScopeFactory.CreateAppointment(Course, appointment, rule);
                string gradesDescription = String.Empty;
                appointmentViewModel.HasGrades = _dataService.HasGrades(appointment, out gradesDescription);
                if (appointmentViewModel.HasGrades)
                {
                    appointmentViewModel.GradeText = gradesDescription;
                }
                result.Add(appointmentViewModel);
            }

            // This is assigned inside the background task. HasAppointments is raised only after
            // LoadAgendaAppointments has awaited this method.
            _hasAppointments = result.Count > 0;
        });

        // The background work collects items in data-service order. The list is sorted here by
        // FirstDayWithTime so that indexes, Previous/Next and the nearest-appointment lookup all
        // follow calendar order.
        return new ObservableCollection<AppointmentViewModel>(result.OrderBy(appointment => appointment.FirstDayWithTime).ToList());
    }

    /// <summary>
    /// The count is computed once and cached. Later additions and removals update the text through
    /// UpdateStudentCountDisplay.
    /// </summary>
    private async Task LoadStudentCount()
    {
        if (!_studentsCount.HasValue)
        {
            await Task.Run(() =>
            {
                var students = _dataService.GetStudents(_course);
                _studentsCount = students.Count;
            });

            UpdateStudentCountDisplay(_studentsCount.Value);
        }
    }

    private void UpdateStudentCountDisplay(int studentsCount)
    {
        _displayStudentsCount = "(" + studentsCount.ToString() + ")";
        // Zero students shows the NoStudents text instead of a count. For example, 3 gives "(3)"
        // and "Students: 3".
        _displayStudentsCountLong = studentsCount == 0 ? Resources.NoStudents : Resources.Students + ": " + studentsCount.ToString();

        _dispatcherService.BeginInvoke(() =>
        {
            OnPropertyChanged(nameof(DisplayStudentsCount));
            OnPropertyChanged(nameof(DisplayStudentsCountLong));
        });
    }

    public async Task<AppointmentViewModel?> GetNearestAgendaAppointment()
    {
        if (AgendaAppointments is null)
        {
            await LoadAgendaAppointments();
        }

        // Because the list is date-sorted, this is the first appointment starting today or later.
        // It is null when there is none.
        return AgendaAppointments.FirstOrDefault(appointment => appointment.Appointment.firstDay >= DateTime.Today);
    }

    internal void UpdateVisibility()
    {
        // The course is hidden in the UI only when it is marked hidden and the setting to hide
        // hidden courses is on.
        IsVisibleInUI = !_settingsService.HideCourses || !IsHidden;
        OnPropertyChanged(nameof(ShowHideText));
    }

    private async Task ToggleCourseIsHidden()
    {
        if (_course.isHidden)
        {
            _course = await _commandService.ShowCourse(_course.id);
        }
        else
        {
            _course = await _commandService.HideCourse(_course.id);
        }
    }
}
