using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Itenso.TimePeriod;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One appointment or lesson in the schedule, agenda and course; call Init before use. Course and
/// rule are null for an appointment created from the appointment alone. A lesson belongs to a
/// course; a series repeats under its rule; cloud appointments are shown only.
/// </summary>
public partial class AppointmentViewModel(IDataService dataService, ICommandService commandService, IRequestScopeFactory requestScopeFactory,
    IContentDialogService contentDialogService, INavigationService navigationService) : ObservableRecipient
{
    private readonly IDataService _dataService = dataService;
    private readonly ICommandService _commandService = commandService;
    private readonly IRequestScopeFactory _requestScopeFactory = requestScopeFactory;
    private readonly IContentDialogService _contentDialogService = contentDialogService;
    private readonly INavigationService _navigationService = navigationService;

    private Course? _course;
    private AppointmentRule? _appointmentRule;
    private bool _isCloudAppointment;
    private RelayCommand? _showAppointmentGradingCommand;

    public void Init(Course? course, Appointment appointment, AppointmentRule? appointmentRule, bool isCloudAppointment)
    {
        // Only a missing course or rule is looked up, and never for a cloud appointment, which
        // keeps both null.
        _course = course ?? (isCloudAppointment ? null : _dataService.GetCourse(appointment));
        _appointmentRule = appointmentRule ?? (isCloudAppointment ? null : _dataService.GetAppointmentRule(appointment));
        _isCloudAppointment = isCloudAppointment;
        Appointment = appointment;
        // Starts at the appointment's own first day; the week calendar may set a later visible
        // day.
        FirstDay = appointment.firstDay;
    }

    public Appointment Appointment { get; private set; }
    public DayViewModel Day { get; set; }
    /// <summary>
    /// Position in the course's agenda, counted from 1.
    /// </summary>
    public int Index { get; set; }
    public bool HasGrades { get; set; }
    public string GradeText { get; set; }

    /// <summary>
    /// The day shown; the week calendar sets it per visible day of an appointment over several days.
    /// </summary>
    public DateTime FirstDay { get; set; }
    public DateTime Begin => Appointment.FirstDayWithTime;
    public TimeRange Period => new(Appointment.FirstDayWithTime, Appointment.LastDayWithTime);
    public DateTime FirstDayWithTime => Appointment.FirstDayWithTime;
    /// <summary>
    /// Only the times count, truncated to whole minutes; 08:00 to 09:30 gives 90.
    /// </summary>
    public int DurationInMinutes => (int)(Appointment.endTime - Appointment.startTime).TotalMinutes;

    /// <summary>
    /// A lesson is titled by its course, another appointment by its own title.
    /// </summary>
    public string Title => _course?.title ?? Appointment.descriptionShort;
    public string DescriptionShort => Appointment.descriptionShort;
    public string DescriptionLong => Appointment.descriptionLong;
    public string ContextMenuTitle => string.IsNullOrEmpty(Title) ? Resources.AppointmentWithoutCourse : Title;

    public bool IsCanceled => Appointment.isCancelled;
    /// <summary>
    /// A cloud appointment is never double or blocking, and the data service is not asked about it.
    /// </summary>
    public bool IsDouble => !_isCloudAppointment && _dataService.IsDoubleLesson(Appointment);
    public bool IsBlockingLessons => !_isCloudAppointment && _dataService.IsBlockingLessons(Appointment);

    public bool IsCourseAppointment => _course != null && !_isCloudAppointment;
    /// <summary>
    /// Every kind below needs a rule and excludes cloud appointments, so all of them are false for
    /// those.
    /// </summary>
    private bool IsEditable => !_isCloudAppointment && _appointmentRule != null;
    /// <summary>
    /// The rule is non-null here because IsEditable already checked it and &amp;&amp; stops early.
    /// </summary>
    public bool IsPartOfSeries => IsEditable && ((AppointmentRuleRepetitionEnum)_appointmentRule!.frequency).IsRepeating();
    /// <summary>
    /// For an editable appointment exactly one of the four kinds below is true: single or series,
    /// each with or without a course.
    /// </summary>
    public bool IsSingle => IsEditable && !IsPartOfSeries;
    public bool IsSingleLesson => IsSingle && IsCourseAppointment;
    public bool IsSingleAppointment => IsSingle && !IsCourseAppointment;
    public bool IsAppointmentSeries => IsPartOfSeries && !IsCourseAppointment;
    public bool IsCourseAppointmentWithMultipleLessons => IsPartOfSeries && IsCourseAppointment;

    public string AcceptCancelHeader => IsCanceled
        ? (IsCourseAppointment ? Resources.AcceptCourseAppointment : Resources.AcceptAppointment)
        : (IsCourseAppointment ? Resources.CancelCourseAppointment : Resources.CancelAppointment);

    public string AppointmentChangeString => Resources.AppointmentChange;
    public string AppointmentChangeSeriesString => Resources.AppointmentChangeSeries;
    public string AppointmentChangeSeriesBeginningHereString => Resources.AppointmentChangeSeriesBeginningHere;

    // Toggle entries are marked with a check while they are on.
    public string IsDoubleText => Checked(IsDouble) + Resources.IsDoubleLesson;
    public string IsThisDoubleText => Checked(IsDouble) + Resources.AppointmentChange;
    public string IsThisRuleDoubleText => Checked(_appointmentRule?.isDouble == true) + Resources.AppointmentChangeSeries;
    public string IsBlockingText => Checked(IsBlockingLessons) + Resources.IsBlockingLessons;
    public string IsThisBlockingLessonsText => Checked(IsBlockingLessons) + Resources.AppointmentChange;
    public string IsThisRuleBlockingLessonsText => Checked(_appointmentRule?.cancelsLessons == true) + Resources.AppointmentChangeSeries;

    private static string Checked(bool isOn) => isOn ? "\u2713 " : string.Empty;

    /// <summary>
    /// Reads the appointment again (or takes the given one) and raises every property.
    /// </summary>
    public void Reset(Appointment appointment, bool resetGrades)
    {
        Appointment = appointment;
        Reset(false, resetGrades);
    }

    public void Reset(bool reloadAppointment, bool resetGrades)
    {
        if (reloadAppointment)
        {
            // Keeps the current object if the data service returns none.
            Appointment = _dataService.GetAppointment(Appointment.id) ?? Appointment;
        }
        if (resetGrades)
        {
            HasGrades = _dataService.HasGrades(Appointment, out var grades);
            // GradeText is null whenever the appointment has no grades.
            GradeText = HasGrades ? grades : null;
        }
        // An empty name raises every property, so all derived flags and texts refresh.
        OnPropertyChanged(string.Empty);
    }

    [RelayCommand]
    private void ShowAppointment()
    {
        if (IsCourseAppointment)
        {
            // Course id and appointment id joined by three underscores; course 12 and appointment
            // 345 give "12___345". Other appointments do not navigate.
            _navigationService.Navigate("Views.CourseDetailView", $"{_course!.id}___{Appointment.id}");
        }
    }

    /// <summary>
    /// Runs the same navigation as ShowAppointment.
    /// </summary>
    public RelayCommand ShowAppointmentGradingCommand => _showAppointmentGradingCommand ??= new RelayCommand(ShowAppointment);

    [RelayCommand]
    private async Task AcceptCancel()
    {
        // A canceled appointment is accepted again; any other is canceled with an empty text.
        if (IsCanceled)
            await _commandService.AcceptAppointment(Appointment.id);
        else
            await _commandService.CancelAppointment(Appointment.id, string.Empty);
        Changed();
    }

    [RelayCommand]
    private Task ChangeLessonPlanQuick() => Show(_requestScopeFactory.CreateChangeLessonPlanQuick(Appointment));

    [RelayCommand]
    private Task MoveLessonPlanToPreviousLesson() => SwapLessonPlan(-1);

    [RelayCommand]
    private Task MoveLessonPlanToNextLesson() => SwapLessonPlan(1);

    /// <summary>
    /// Swaps topic and description with the course's previous or next lesson, so no plan is lost.
    /// </summary>
    private async Task SwapLessonPlan(int direction)
    {
        // Sorted by start, so -1 and +1 reach the lessons just before and just after in time.
        var lessons = _dataService.GetAppointments(_course!, false).OrderBy(lesson => lesson.FirstDayWithTime).ToList();
        var index = lessons.FindIndex(lesson => lesson.id == Appointment.id) + direction;
        // The first lesson has no previous one and the last no next one; the move then does
        // nothing.
        if (index < 0 || index >= lessons.Count)
            return;
        var other = lessons[index];
        // This lesson's plan is kept before the first update overwrites it.
        var (topic, description) = (Appointment.descriptionShort, Appointment.descriptionLong);
        await _commandService.UpdateLessonPlan(Appointment.id, other.descriptionShort, other.descriptionLong);
        await _commandService.UpdateLessonPlan(other.id, topic, description);
        // The neighbour is refreshed through the message; Changed refreshes this lesson.
        Messenger.Send(new ResetAppointmentMessage(_dataService.GetAppointment(other.id), false, false));
        Changed();
    }

    /// <summary>
    /// Each change comes in three forms: this appointment, its whole rule, and the rule from this
    /// appointment's first day, matching the three change texts.
    /// </summary>
    [RelayCommand]
    private Task ChangeAppointmentTitleNotes() => Show(_requestScopeFactory.CreateEditAppointmentTitleNotes(Appointment));
    [RelayCommand]
    private Task ChangeAppointmentRuleTitleNotes() => Show(_requestScopeFactory.CreateEditAppointmentRuleTitleNotes(_appointmentRule!));
    [RelayCommand]
    private Task ChangeAppointmentsTitleNotes() => Show(_requestScopeFactory.CreateEditAppointmentsTitleNotes(_appointmentRule!, Appointment.firstDay));

    [RelayCommand]
    private Task ChangeAppointmentLocation() => Show(_requestScopeFactory.CreateChangeAppointmentLocation(Appointment));
    [RelayCommand]
    private Task ChangeAppointmentRuleLocation() => Show(_requestScopeFactory.CreateChangeAppointmentRuleLocation(_appointmentRule!));
    [RelayCommand]
    private Task ChangeAppointmentsLocation() => Show(_requestScopeFactory.CreateChangeAppointmentsLocation(_appointmentRule!, Appointment.firstDay));

    [RelayCommand]
    private Task ChangeAppointmentDay() => Show(_requestScopeFactory.CreateChangeAppointmentDay(Appointment));
    [RelayCommand]
    private Task ChangeAppointmentRuleDay() => Show(_requestScopeFactory.CreateChangeAppointmentRuleDay(_appointmentRule!));
    [RelayCommand]
    private Task ChangeAppointmentsDay() => Show(_requestScopeFactory.CreateChangeAppointmentsDay(_appointmentRule!, Appointment.firstDay));

    [RelayCommand]
    private Task ChangeAppointmentTime() => Show(_requestScopeFactory.CreateChangeAppointmentTime(Appointment));
    [RelayCommand]
    private Task ChangeAppointmentRuleTime() => Show(_requestScopeFactory.CreateChangeAppointmentRuleTime(_appointmentRule!));
    [RelayCommand]
    private Task ChangeAppointmentsTime() => Show(_requestScopeFactory.CreateChangeAppointmentsTime(_appointmentRule!, Appointment.firstDay));

    [RelayCommand]
    private Task DeleteAppointment() => Show(_requestScopeFactory.CreateDeleteAppointment(Appointment));
    [RelayCommand]
    private Task DeleteAppointmentRule() => Show(_requestScopeFactory.CreateDeleteAppointmentRule(_appointmentRule!));
    [RelayCommand]
    private Task DeleteAppointments() => Show(_requestScopeFactory.CreateDeleteAppointments(_appointmentRule!, Appointment.firstDay));

    [RelayCommand]
    private async Task ToggleIsDouble()
    {
        // The new value is the opposite of the state read before the call.
        await _commandService.ChangeIsDouble(Appointment.id, !IsDouble);
        Changed();
    }

    [RelayCommand]
    private async Task ToggleIsDoubleRule()
    {
        // Flips the rule's own flag, which the rule's menu text shows, not this appointment's
        // IsDouble.
        await _commandService.ChangeAppointmentRuleIsDouble(_appointmentRule!.id, !_appointmentRule.isDouble);
        Changed();
    }

    [RelayCommand]
    private async Task ToggleIsBlockingLessons()
    {
        await _commandService.ChangeIsBlockingLessons(Appointment.id, !IsBlockingLessons);
        Changed();
    }

    [RelayCommand]
    private async Task ToggleIsBlockingLessonsRule()
    {
        await _commandService.ChangeAppointmentRuleIsBlockingLessons(_appointmentRule!.id, !_appointmentRule.cancelsLessons);
        Changed();
    }

    private async Task Show(ContentDialogViewModelBase dialog)
    {
        // The dialog supplies title, template and primary command; the second button only cancels.
        await _contentDialogService.ShowAsync(dialog, dialog.Title, dialog.DataTemplate, dialog.PrimaryButtonText, dialog.PrimaryButtonCommand, Resources.Cancel, null);
    }

    /// <summary>
    /// Reads the appointment and its rule again and tells the other screens.
    /// </summary>
    private void Changed()
    {
        // The appointment is read again first, so both messages carry the fresh values.
        Appointment = _dataService.GetAppointment(Appointment.id) ?? Appointment;
        // Only an existing rule is read again; an appointment without a rule stays without one.
        if (_appointmentRule != null)
            _appointmentRule = _dataService.GetAppointmentRule(Appointment);
        OnPropertyChanged(string.Empty);
        Messenger.Send(new ResetAppointmentMessage(Appointment, false, false));
        Messenger.Send(new UpdateScheduleMessage());
    }
}
