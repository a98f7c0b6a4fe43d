/*
 * Runs a teacher's schedule screen. It keeps the page date and the calendar mode, which is stored
 * in the settings service, and loads the appointment rules for a list of visible dates. When the
 * user is signed in to a calendar provider, it adds that provider's events, with multi-day all-day
 * events split into single days. It also builds a 30-day agenda and offers commands for paging,
 * zoom, dialogs and calendar sign-in. LoadSchedule stores the dates that disconnect, connect and
 * refresh later reload, so it must run before those. Messenger messages trigger agenda reloads,
 * which a semaphore lets run one at a time, or refresh the commands' enabled state.
 */
#nullable disable
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Itenso.TimePeriod;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Represents the schedule VM
/// </summary>
public partial class ScheduleViewModel : ObservableRecipient, INavigationViewModel
{
    /// <summary>
    /// Creates the dialog, day and appointment view models this class shows, so each call gives a
    /// new instance.
    /// </summary>
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly IDispatcherService _dispatcherService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IMessageBoxService _messageBoxService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IPlatformService _platformService;
    private readonly INetworkService _networkService;
    private readonly IMicrosoftLiveService _microsoftLiveService;
    private readonly IOutlookService _outlookService;
    private readonly ICachingService _cachingService;
    private readonly IGoogleCalendarService _googleCalendarService;
    private readonly INewGoogleCalendarService _newGoogleCalendarService;
    private readonly TokenHelper _tokenHelper;
    private readonly IToastService _toastService;
    private readonly IDataService _dataService;
    private readonly INavigationService _navigationService;
    private readonly IOauthLoginService _oauthLoginService;
    /// <summary>
    /// Raised through SetProperty. Within this class it is assigned only in the constructor, where
    /// it starts equal to CurrentDate.
    /// </summary>
    private DateTime _selectedDate;
    /// <summary>
    /// Anchor date of the current page. The paging commands move it by a day, seven days or a
    /// month, and Header, StartDate and CalendarWeekText are worked out from it.
    /// </summary>
    private DateTime _currentDate;
    /// <summary>
    /// Set to today's date at the start of every agenda build, and GetAgendaDays counts its 30 days
    /// from this value.
    /// </summary>
    private DateTime? _agendaLoadingDate;
    /// <summary>
    /// Created once in the constructor and never replaced, because CurrentVisibleAppointments has
    /// no setter.
    /// </summary>
    private ObservableCollection<AppointmentViewModel> _currentVisibleAppointments;
    private bool _isAddingLesson;
    private ObservableCollection<AppointmentsDayGroup> _agendaDays;
    /// <summary>
    /// Read by HasAgenda. It changes only in LoadAgendaDays, which raises the HasAgenda
    /// notification by hand.
    /// </summary>
    private bool _hasAgenda;
    /// <summary>
    /// Id of the appointment last opened by startup navigation. It starts at 0, so an appointment
    /// whose id is 0 is never opened that way.
    /// </summary>
    private int _lastNavigatedAppointment;
    /// <summary>
    /// Output of LoadSchedule: the local rules for the visible dates plus any cloud events. Each
    /// load replaces the whole collection.
    /// </summary>
    private ObservableCollection<CourseAppointmentAppointmentRuleAggregate> _visibleAppointments;
    private List<ICloudProvider> _cloudProviders;
    private ICloudProvider _selectedCloudProvider;
    private bool _isSignedIn;
    /// <summary>
    /// True while RefreshCalendarCommandExecute runs. The CanExecute checks of both Refresh and
    /// Choose calendars read it.
    /// </summary>
    private bool _isRefreshingCalendar;
    /// <summary>
    /// Set by the first qualifying CheckForCurrentLessonNavigation and never cleared, which limits
    /// startup navigation to one attempt.
    /// </summary>
    private bool _lessonNavigationOnStartupFinished;
    /// <summary>
    /// Filled on the first read of AddMenuItems and reused after that.
    /// </summary>
    private List<MenuItemViewModel> _addMenuItems;

    /// <summary>
    /// Services are assigned before the date logic runs, because the CalendarMode getter reads
    /// _settingsService. The constructor then picks a start date, registers message handlers and
    /// builds the mode list.
    /// </summary>
    public ScheduleViewModel(IDataService dataService,
        IRequestScopeFactory requestScopeFactory,
        INavigationService navigationService, 
        IDispatcherService dispatcherService,
        ITeacherStudioSettingsService settingsService,
        IMessageBoxService messageBoxService, 
        IContentDialogService contentDialogService,
        IPlatformService platformService,
        INetworkService networkService,
        IMicrosoftLiveService microsoftLiveService,
        IOutlookService outlookService,
        ICachingService cachingService,
        IGoogleCalendarService googleCalendarService,
        INewGoogleCalendarService newGoogleCalendarService,
        IToastService toastService,
        TokenHelper tokenHelper,
        IOauthLoginService oauthLoginService)
    {
        _dataService = dataService;
        _navigationService = navigationService;
        _dispatcherService = dispatcherService;
        _settingsService = settingsService;
        _messageBoxService = messageBoxService;
        _contentDialogService = contentDialogService;
        _platformService = platformService;
        _networkService = networkService;
        _microsoftLiveService = microsoftLiveService;
        _outlookService = outlookService;
        _cachingService = cachingService;
        _googleCalendarService = googleCalendarService;
        _newGoogleCalendarService = newGoogleCalendarService;
        _toastService = toastService;
        _requestScopeFactory = requestScopeFactory;
        _tokenHelper = tokenHelper;
        _oauthLoginService = oauthLoginService;

        // This same instance stays behind CurrentVisibleAppointments for the whole lifetime of the
        // view model.
        _currentVisibleAppointments = new ObservableCollection<AppointmentViewModel>();
        // CalendarMode reads the stored setting, so the starting date depends on the last mode
        // used: today in day mode, otherwise this week's Monday.
        if (CalendarMode == CalendarMode.Day)
        {
            CurrentDate = DateTime.Today;
        }
        else
        {
            CurrentDate = DateTime.Today.StartOfWeek(DayOfWeek.Monday);
        }
        // Both dates start equal, e.g. on the Monday of this week when the stored mode is a week
        // mode.
        SelectedDate = CurrentDate;

        // The recipient-typed overload passes the view model in as r, so the handler lambdas
        // capture nothing.
        Messenger.Register<ScheduleViewModel, CloseDialogMessage>(this, (r, m) => r.CloseDialogMessageReceived(m));
        Messenger.Register<ScheduleViewModel, UpdateScheduleMessage>(this, (r, m) => r.UpdateScheduleMessageReceived(m));
        Messenger.Register<ScheduleViewModel, CourseAddedMessage>(this, (r, m) => r.OnCourseAddedMessageReceived(m));
        // Uses the string token "CourseDeleted" with the Course itself as the message, so a sender
        // reaches this handler only if it sends the same token.
        Messenger.Register<ScheduleViewModel, Course, string>(this, "CourseDeleted", (r, m) => r.OnCourseDeleted(m));
        Messenger.Register<ScheduleViewModel, DemoDataRemovedMessage>(this, (r, m) => r.OnDemoDataRemovedMessage(m));
        Messenger.Register<ScheduleViewModel, ResetAppointmentMessage>(this, (r, m) => r.ResetAppointmentMessage(m));
        Messenger.Register<ScheduleViewModel, UpdateSignInStatusMessage>(this, (r, m) => r.UpdateSignInStatusMessageReceived(m));

        // Sign-in state comes only from whether a refresh token is stored. No network call or
        // token check is made here.
        IsSignedIn = !string.IsNullOrEmpty(_settingsService.CalendarRefreshToken);
        // Assigns the generated field directly, so no change notification is raised while the
        // object is built. The modes are listed in this order: Day, WorkWeek, SixDayWeek, Week.
        _calendarModes = new ObservableCollection<CalendarModeViewModel>
        {
            new CalendarModeViewModel(CalendarMode.Day, Resources.CalendarModeDay, Resources.CalendarModeDay, "\uE8BF"),
            new CalendarModeViewModel(CalendarMode.WorkWeek, Resources.CalendarModeWorkWeek, Resources.CalendarModeWorkWeekShort, "\uE8C0"),
            new CalendarModeViewModel(CalendarMode.SixDayWeek, Resources.CalendarModeSixDayWeek, Resources.CalendarModeSixDayWeekShort, "\uE8C0"),
            new CalendarModeViewModel(CalendarMode.Week, Resources.CalendarModeWeek, Resources.CalendarModeWeek, "\uE8C0"),
        };
        // Single throws if the stored mode matches none of the four listed modes, e.g. Month.
        _selectedCalendarMode = CalendarModes.Single(x => (int)x.Mode == _settingsService.CalendarMode);
        // Sets the field rather than the generated ZoomFactor property, which keeps it equal to
        // the stored zoom without raising a change.
        _zoomFactor = _settingsService.ScheduleZoomFactor;
    }


    /// <summary>
    /// Builds a new list on every read, unlike AddMenuItems, which caches its list. The commands
    /// inside are cached lazily, so every list holds the same command instances.
    /// </summary>
    public List<MenuItemViewModel> MenuItems
    {
        get
        {
            return new List<MenuItemViewModel>()
            {
                new MenuItemViewModel(Resources.AcceptDays, AcceptDaysCommand),
                new MenuItemViewModel(Resources.CancelDays, CancelDaysCommand),
                new MenuItemSeparatorViewModel(),
                new MenuItemViewModel(Resources.ConnectToCalendarHeader, ConnectToCalendarCommand),
                new MenuItemViewModel(Resources.ChooseCalendars, ChooseCalendarsCommand),
                new MenuItemViewModel(Resources.RefreshCalendar, RefreshCalendarCommand),
                new MenuItemViewModel(Resources.Logout, DisconnectFromCalendarCommand),
                new MenuItemSeparatorViewModel(),
                new MenuItemViewModel(Resources.ScheduleOptions, ShowCalendarOptionsCommand),
            };
        }
    }

    /// <summary>
    /// Reading this property creates AddAppointmentCommand and AddLessonCommand if they do not
    /// exist yet.
    /// </summary>
    public List<MenuItemViewModel> AddMenuItems
    {
        get
        {
            return this._addMenuItems ??= new List<MenuItemViewModel>()
            {
                new MenuItemViewModel(Resources.Appointment, AddAppointmentCommand),
                new MenuItemViewModel(Resources.Lesson, AddLessonCommand)
            };
        }
    }

    /// <summary>
    /// Resolved on every read, so the title follows the resource culture in effect at that moment.
    /// </summary>
    public string Title
    {
        get
        {
            return Resources.Schedule;
        }
    }

    public string Subtitle
    {
        get
        {
            return string.Empty;
        }
    }

    public string Color
    {
        get
        {
            return "#3B3B3B";
        }
    }

    public string Initials
    {
        get
        {
            return string.Empty;
        }
    }

    public object ImageSource
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// The as cast gives null when the selected provider does not implement ICloudCalendarService,
    /// and ContinueBrowserLogin dereferences the result.
    /// </summary>
    public ICloudCalendarService SelectedCloudService
    {
        get
        {
            return SelectedProvider as ICloudCalendarService;
        }
    }

    /// <summary>
    /// Pixels per interval come from zoom. For example, zoom 1.2 gives 120, and the 0.5 to 3.0
    /// range gives 50 to 300.
    /// </summary>
    public int IntervalHeight
    {
        get
        {
            // Reads the stored setting rather than _zoomFactor. UpdateZoomControls raises
            // IntervalHeight after every zoom step.
            float scheduleZoomFactor = _settingsService.ScheduleZoomFactor;
            // The int cast truncates toward zero, so a factor a little below a whole step gives
            // one pixel less than the step's nominal height.
            return (int)(scheduleZoomFactor * 100f);
        }
    }

    public bool HasAgenda
    {
        // Reads only the backing field. LoadAgendaDays sets the field and raises the change
        // itself.
        get { return _hasAgenda; }
    }

    public ObservableCollection<AppointmentsDayGroup> AgendaDays
    {
        get { return _agendaDays; }
        set { SetProperty(ref _agendaDays, value); }
    }

    public bool HasAppointments
    {
        // Asks the data service on every read. No change notification for this property is raised
        // here.
        get { return _dataService.HasAppointments(); }
    }

    public bool IsAddingLesson
    {
        get { return _isAddingLesson; }
        set
        {
            SetProperty(ref _isAddingLesson, value);
            // CanAddLessonCommand reads _isAddingLesson, so the command must be re-evaluated
            // whenever this flag changes.
            AddLessonCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Each read builds a new DayViewModel through GetDay, so two reads return different instances.
    /// </summary>
    public DayViewModel Today { get { return GetDay(DateTime.Today); } }

    public CalendarMode CalendarMode
    {
        // Has no field of its own. Every read and write goes through the stored setting, so the
        // mode survives a restart.
        get { return (CalendarMode)_settingsService.CalendarMode; }
        set
        {
            // This setter and OnSelectedCalendarModeChanged both write the setting and send
            // ChangeCalendarModeMessage. A mode can therefore be changed from either place.
            _settingsService.CalendarMode = (int)value;

            OnPropertyChanged("CalendarMode");
            OnPropertyChanged("IsInMonthMode");
            OnPropertyChanged("IsInDayMode");

            Messenger.Send(new ChangeCalendarModeMessage(value));
        }
    }

    public bool IsInMonthMode
    {
        get
        {
            return CalendarMode == CalendarMode.Month;
        }
    }

    public bool IsInDayMode
    {
        get
        {
            return CalendarMode == CalendarMode.Day;
        }
    }

    public string CalendarWeekText
    {
        // Works from CurrentDate, not StartDate. ISO 8601 weeks run from Monday to Sunday, so any
        // day in a Monday-started week gives the same number.
        get { return $"{Resources.CalendarWeekAcronym} {CurrentDate.GetIso8601WeekOfYear()}"; }
    }

    public DateTime StartDate
    {
        get
        {
            // In the three week modes, any date moves back to the Monday of its week, and Month
            // moves to the first of the month. Day mode and unknown values keep CurrentDate.
            DateTime startDate;
            switch (CalendarMode)
            {
                case CalendarMode.Day:
                    startDate = CurrentDate;
                    break;
                case CalendarMode.WorkWeek:
                    startDate = CurrentDate.StartOfWeek(DayOfWeek.Monday);
                    break;
                case CalendarMode.Week:
                    startDate = CurrentDate.StartOfWeek(DayOfWeek.Monday);
                    break;
                case CalendarMode.SixDayWeek:
                    startDate = CurrentDate.StartOfWeek(DayOfWeek.Monday);
                    break;
                case CalendarMode.Month:
                    startDate = CurrentDate.StartOfMonth();
                    break;
                default:
                    startDate = CurrentDate;
                    break;
            }

            return startDate;
        }
    }

    /// <summary>
    /// Day counts per mode: WorkWeek returns 5 and Week returns 7.
    /// </summary>
    public int WeekDayCount
    {
        get
        {
            switch (CalendarMode)
            {
                case CalendarMode.Day:
                    // SixDayWeek gives 6 and Day gives 1. Month also gives 7.
                    return 1;
                case CalendarMode.WorkWeek:
                    return 5;
                case CalendarMode.Week:
                    return 7;
                case CalendarMode.SixDayWeek:
                    return 6;
                case CalendarMode.Month:
                    return 7;
                default:
                    // A stored mode outside the enum's named values gives 0 days.
                    return 0;
            }
        }
    }

    public DateTime SelectedDate
    {
        get { return _selectedDate; }
        set { SetProperty(ref _selectedDate, value); }
    }

    public DateTime CurrentDate
    {
        get { return _currentDate; }
        set
        {
            // Skips the extra Header, StartDate and CalendarWeekText notifications when the date
            // is unchanged.
            if (_currentDate == value)
                return;

            // SetProperty raises CurrentDate itself, and the three dependent names are raised by
            // hand after it.
            SetProperty(ref _currentDate, value);

            OnPropertyChanged("Header");
            OnPropertyChanged("StartDate");
            OnPropertyChanged("CalendarWeekText");
        }
    }
    public ObservableCollection<CourseAppointmentAppointmentRuleAggregate> VisibleAppointments
    {
        get
        {
            return _visibleAppointments;
        }
        set
        {
            SetProperty(ref _visibleAppointments, value);
        }
    }

    public bool IsSignedIn
    {
        get
        {
            return _isSignedIn;
        }
        set
        {
            // All four calendar commands test IsSignedIn in CanExecute, so each one is
            // re-evaluated after the state changes.
            SetProperty(ref _isSignedIn, value);

            // notify conencte command as well
            ConnectToCalendarCommand.NotifyCanExecuteChanged();
            DisconnectFromCalendarCommand.NotifyCanExecuteChanged();
            RefreshCalendarCommand.NotifyCanExecuteChanged();
            ChooseCalendarsCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Remembers the dates so that disconnect, refresh and connect can reload the same range later.
    /// Cloud events are appended only after a successful token refresh. A failed refresh shows
    /// local appointments only, with no error.
    /// </summary>
    public async Task LoadSchedule(List<DateTime> dates)
    {
        // Stored before any await, so a command that reloads during this load already sees the new
        // dates.
        _currentVisibleDates = dates;

        // The local query runs on a thread pool thread. The list it returns is then extended in
        // place with cloud items before it is wrapped.
        var visibleAppointments = await Task.Run(() => _dataService.GetCourseAppointmentAppointmentRules(dates));

        if (_isSignedIn)
        {
            // Reads the _isSignedIn field, which holds the same value as IsSignedIn. The access
            // token is refreshed before every cloud fetch, not only once per session.
            var loginSuccessful = await this._oauthLoginService.RefreshAccessToken(SelectedProvider as IOAuthService, OAuthLoginCause.SignInToCalendar);
            if (loginSuccessful)
            {
                var cloudAppointments = await GetCloudAppointments(dates);
                foreach (var cloudAppointment in cloudAppointments)
                {
                    visibleAppointments.Add(cloudAppointment);
                }
            }
        }
        // Wrapping the list in a new collection raises a single VisibleAppointments change instead
        // of one notification per item.
        VisibleAppointments = new ObservableCollection<CourseAppointmentAppointmentRuleAggregate>(visibleAppointments);
    }

    /// <summary>
    /// Never throws. Provider errors are shown as a toast, and whatever was collected before the
    /// failure is returned.
    /// </summary>
    public async Task<IList<CourseAppointmentAppointmentRuleAggregate>> GetCloudAppointments(List<DateTime> dates)
    {
        var result = new List<CourseAppointmentAppointmentRuleAggregate>();

        // Null dates, such as a reload before any LoadSchedule, return an empty list before the
        // provider is looked up.
        if (dates == null)
        {
            return result;
        }
        // Cloud events get random ids, so ids differ between loads and are not unique by
        // construction. They must not be used to match cloud events across reloads.
        var idRandomized = new Random();

        try
        {
            // The SelectedProvider lookup runs inside the try block, so a stored provider value
            // that matches no service also ends as a toast. A provider value not listed here
            // returns an empty list.
            switch (SelectedProvider.CloudProvider)
            {
                case CloudProvider.Microsoft:
                    await GetMicrosoftAppointments(dates, result, idRandomized);
                    break;
                case CloudProvider.Google:
                    await GetGoogleAppointments(dates, result, idRandomized);
                    break;
                case CloudProvider.NewGoogle:
                    await GetGoogleAppointments(dates, result, idRandomized);
                    break;
            }
        }
        catch (Exception ex)
        {
            // The toast text is the exception's type name, a colon, and then its message.
            _toastService.Show(Resources.GetCloudAppointmentsFailedCaption, ex.GetType() + ": " + ex.Message);
        }

        return result;
    }

    /// <summary>
    /// The old Google provider uses the first service and any other provider uses the new one. With
    /// no calendar ids stored, the provider's default event query is used.
    /// </summary>
    private async Task GetGoogleAppointments(List<DateTime> dates, List<CourseAppointmentAppointmentRuleAggregate> result, Random idRandomized)
    {
        // The new service is stored as INewGoogleCalendarService but is used through
        // IGoogleCalendarService. That assignment compiles only because the new interface converts
        // to the old one.
        IGoogleCalendarService calendarService = (SelectedProvider.CloudProvider == CloudProvider.Google) ? _googleCalendarService : _newGoogleCalendarService;
        var calendarIds = _settingsService.GetCalendarIds();
        List<GoogleCalendarEvent> googleCalendarEvents = new List<GoogleCalendarEvent>();
        // A null or empty id list uses the default query. When every stored id is an empty string,
        // nothing is queried and no events come back.
        if (calendarIds?.Length > 0)
        {
            foreach (var calendarId in calendarIds)
            {
                if (!string.IsNullOrEmpty(calendarId))
                {
                    // The range ends at 23:59:59 on the last visible date, so the whole final day
                    // is included.
                    var eventsFromCalendar = await calendarService.GetEventsByCalendar(calendarId, dates.First(), dates.Last().Add(new TimeSpan(23, 59, 59)));
                    googleCalendarEvents.AddRange(eventsFromCalendar);
                }
            }
        }
        else
        {
            googleCalendarEvents = await calendarService.GetEvents(dates.First(),
                dates.Last().Add(new TimeSpan(23, 59, 59)));
        }

        // A null result from the default query ends the method in the same way as an empty one.
        if (googleCalendarEvents == null || googleCalendarEvents.Count == 0)
        {
            return;
        }

        // Collects the extra single-day copies of multi-day all-day events, to be appended after
        // the split loop.
        List<GoogleCalendarEvent> list = new List<GoogleCalendarEvent>();
        foreach (var googleCalendarEvent in googleCalendarEvents)
        {
            // Only all-day events (Start.Date set) are clamped to the first visible date. Timed
            // events that start earlier keep their start.
            if (googleCalendarEvent.Start.Date != null && googleCalendarEvent.Start.Date < dates.First())
            {
                googleCalendarEvent.Start.Date = dates.First();
            }
        }

        // split multi-day all-day events into single days
        foreach (var googleeEvent in googleCalendarEvents)
        {
            if (googleeEvent.Start.Date != null)
            {
                // End.Date is expected to be set whenever Start.Date is. For example, an event
                // from day D to day D+3 gives totalDays 3, which makes clones for D+1 and D+2 and
                // cuts the original to D..D+1.
                var totalDays = (googleeEvent.End.Date.Value - googleeEvent.Start.Date.Value).TotalDays;
                if (totalDays > 1)
                {
                    // Because the loop runs while i < totalDays - 1, the original covers the first
                    // day and the clones cover the rest. Start is already clamped here, so days
                    // before the view are dropped.
                    for (int i = 0; i < totalDays - 1; i++)
                    {
                        var newEvent = googleeEvent.Clone();
                        newEvent.Start.Date = googleeEvent.Start.Date.Value.AddDays(i + 1);
                        // The DateTime parts are set to match the Date parts, so either field
                        // reads the same day for the copy.
                        newEvent.Start.DateTime = newEvent.Start.Date;
                        newEvent.End.Date = newEvent.Start.Date.Value.AddDays(1);
                        newEvent.End.DateTime = newEvent.End.Date;

                        list.Add(newEvent);
                    }

                    // The original is cut only after the loop, and the clones were built from its
                    // unchanged start.
                    googleeEvent.End.Date = googleeEvent.Start.Date.Value.AddDays(1);
                    googleeEvent.End.DateTime = googleeEvent.End.Date;
                }
            }
        }

        if (list?.Count > 0)
        {
            // Clones are added only after the loop, so the list being iterated is never modified
            // during enumeration.
            googleCalendarEvents.AddRange(list);
        }


        foreach (var googleCalendarEvent in googleCalendarEvents)
        {
            var isAllDay = googleCalendarEvent.Start.Date != null;

            var appointment = new Appointment()
            {
                descriptionShort = googleCalendarEvent.Summary,
                descriptionLong = googleCalendarEvent.Description,
                firstDay = isAllDay ? googleCalendarEvent.Start.Date.Value.Date : googleCalendarEvent.Start.DateTime.Value.Date,
                startTime = isAllDay ? new TimeSpan() : googleCalendarEvent.Start.DateTime.Value.ToLocalTime().TimeOfDay,
                lastDay = isAllDay ? googleCalendarEvent.End.Date.Value.Date : googleCalendarEvent.End.DateTime.Value.Date,
                endTime = isAllDay ? new TimeSpan() : googleCalendarEvent.End.DateTime.Value.ToLocalTime().TimeOfDay,
                id = idRandomized.Next(),
                isAllDay = googleCalendarEvent.Start.Date != null
            };


            // IsCloudAppointment marks the item as coming from a cloud provider.
            // GetVisibleAppointments passes this flag on when it builds the appointment view
            // models.
            result.Add(new CourseAppointmentAppointmentRuleAggregate()
            {
                IsCloudAppointment = true,
                Appointment = appointment,
                AppointmentRule = new AppointmentRule()
                {
                    title = appointment.descriptionShort,
                    description = appointment.descriptionLong,
                    firstDay = appointment.firstDay,
                    lastDay = appointment.lastDay,
                    startTime = appointment.startTime,
                    endTime = appointment.endTime,
                    room = appointment.room,
                    id = appointment.id,
                    isAllDay = appointment.isAllDay,
                    frequency = (int)AppointmentRuleRepetitionEnum.Once,
                },
                LoadingDate = dates.First(),
            });
        }
    }

    /// <summary>
    /// Same flow as the Google path, except that all-day detection relies on LegacyIsAllDay over
    /// start and end, and every event, timed ones included, gets its start clamped to the first
    /// visible date.
    /// </summary>
    private async Task GetMicrosoftAppointments(List<DateTime> dates, List<CourseAppointmentAppointmentRuleAggregate> result,
        Random idRandomized)
    {
        // Calendar ids come from the same settings list as in the Google path, and empty ids are
        // skipped in the same way.
        var calendarIds = _settingsService.GetCalendarIds();
        List<OutlookEvent> outlookEvents = new List<OutlookEvent>();
        if (calendarIds?.Length > 0)
        {
            foreach (var calendarId in calendarIds)
            {
                if (!string.IsNullOrEmpty(calendarId))
                {
                    var eventsFromCalendar = await
                        _outlookService.GetEvents(calendarId, dates.First(), dates.Last().Add(new TimeSpan(23, 59, 59)));
                    outlookEvents.AddRange(eventsFromCalendar);
                }
            }
        }
        else
        {
            // A null result from the default query returns early, just as an empty list does.
            outlookEvents = await _outlookService.GetEvents(dates.First(), dates.Last().Add(new TimeSpan(23, 59, 59)));
        }

        if (outlookEvents == null || outlookEvents.Count == 0)
        {
            return;
        }

        List<OutlookEvent> list = new List<OutlookEvent>();
        foreach (var outlookEvent in outlookEvents)
        {
            // Every event is clamped, timed ones too. A timed meeting that began before the first
            // visible date therefore shows as starting at that date.
            if (outlookEvent.Start.DateTime < dates.First())
            {
                outlookEvent.Start.DateTime = dates.First();
            }
        }

        // split multi-day all-day events into single days
        foreach (var googleeEvent in outlookEvents)
        {
            if (googleeEvent.Start.DateTime.LegacyIsAllDay(googleeEvent.End.DateTime))
            {
                // The span is measured from the start after clamping. An all-day event from D-1 to
                // D+2, with the view starting at D, gives totalDays 2 and one clone, for D+1.
                var totalDays = (googleeEvent.End.DateTime - googleeEvent.Start.DateTime).TotalDays;
                if (totalDays > 1)
                {
                    for (int i = 0; i < totalDays - 1; i++)
                    {
                        var newEvent = googleeEvent.Clone();
                        newEvent.Start.DateTime = googleeEvent.Start.DateTime.AddDays(i + 1);
                        newEvent.End.DateTime = newEvent.Start.DateTime.AddDays(1);

                        list.Add(newEvent);
                    }
                }

                // Runs for every all-day event, single-day ones included, and sets the end to one
                // day after the clamped start.
                googleeEvent.End.DateTime = googleeEvent.Start.DateTime.AddDays(1);
            }
        }

        if (list?.Count > 0)
        {
            outlookEvents.AddRange(list);
        }

        foreach (var outlookEvent in outlookEvents)
        {
            // isAllDay is tested on the start and end after clamping and splitting, not on the
            // event's original times.
            var appointment = new Appointment()
            {
                descriptionShort = outlookEvent.Subject,
                descriptionLong = outlookEvent.BodyPreview,
                firstDay = outlookEvent.Start.DateTime.Date,
                startTime = outlookEvent.Start.DateTime.ToLocalTime().TimeOfDay,
                lastDay = outlookEvent.End.DateTime.Date,
                endTime = outlookEvent.End.DateTime.ToLocalTime().TimeOfDay,
                id = idRandomized.Next(),
                isAllDay = outlookEvent.Start.DateTime.LegacyIsAllDay(outlookEvent.End.DateTime)
            };

            result.Add(new CourseAppointmentAppointmentRuleAggregate()
            {
                IsCloudAppointment = true,
                Appointment = appointment,
                AppointmentRule = new AppointmentRule()
                {
                    title = appointment.descriptionShort,
                    description = appointment.descriptionLong,
                    firstDay = appointment.firstDay,
                    lastDay = appointment.lastDay,
                    startTime = appointment.startTime,
                    endTime = appointment.endTime,
                    room = appointment.room,
                    id = appointment.id,
                    isAllDay = appointment.isAllDay,
                },
                LoadingDate = dates.First(),
            });
        }
    }

    public ObservableCollection<AppointmentViewModel> CurrentVisibleAppointments
    {
        get
        {
            return _currentVisibleAppointments;
        }
    }

    public string Header
    {
        get
        {
            // Day mode gives relative words for yesterday, today and tomorrow. Other days use the
            // current culture's short date pattern "d".
            switch (CalendarMode)
            {
                case CalendarMode.Day:
                    if (CurrentDate.Date == DateTime.Today)
                        return Resources.CalendarToday;
                    else if (CurrentDate.Date == DateTime.Today.AddDays(-1))
                        return Resources.CalendarYesterday;
                    else if (CurrentDate.Date == DateTime.Today.AddDays(1))
                        return Resources.CalendarTomorrow;
                    else
                        return CurrentDate.ToString("d");
                case CalendarMode.WorkWeek:
                    return GetWeekHeader();
                case CalendarMode.Week:
                    return GetWeekHeader();
                case CalendarMode.SixDayWeek:
                    return GetWeekHeader();
                case CalendarMode.Month:
                    // MonthNames is zero-based, so month 3 reads index 2. A mode with no case here
                    // gives an empty header.
                    return string.Format("{0} {1}", DateTimeFormatInfo.CurrentInfo.MonthNames[CurrentDate.Month - 1], CurrentDate.Year);
            }

            return string.Empty;
        }
    }

    public List<ICloudProvider> CloudProviders
    {
        get
        {
            // Built once, in this order. SelectedProvider picks from this list by each service's
            // CloudProvider value.
            return _cloudProviders ??= new List<ICloudProvider>()
            {
                _outlookService,
                _googleCalendarService,
                _newGoogleCalendarService,
            };
        }
    }

    public ICloudProvider SelectedProvider
    {
        get
        {
            // Single throws if the stored provider value matches none of the three services.
            return CloudProviders.Single(cp => (int)cp.CloudProvider == _settingsService.CalendarProvider);
        }
        set
        {
            // Null and the current provider are ignored, so the setting is written only on a real
            // change.
            if (value is null || _settingsService.CalendarProvider == (int)value.CloudProvider)
            {
                return;
            }

            // The setter only writes the setting and raises no change notification for
            // SelectedProvider or SelectedCloudService.
            this._settingsService.CalendarProvider = (int)value.CloudProvider;
        }
    }


    [ObservableProperty]
    private ObservableCollection<CalendarModeViewModel> _calendarModes;

    [ObservableProperty]
    CalendarModeViewModel _selectedCalendarMode;

    /// <summary>
    /// Runs only through the generated setter, so setting the field in the constructor neither
    /// writes the setting nor sends a message.
    /// </summary>
    partial void OnSelectedCalendarModeChanged(CalendarModeViewModel value)
    {
        _settingsService.CalendarMode = (int)value.Mode;
        Messenger.Send(new ChangeCalendarModeMessage(value.Mode));
    }

    [ObservableProperty]
    public float _zoomFactor;

    /// <summary>
    /// Null until the first LoadSchedule. Disconnect, refresh and connect all reload this same list
    /// of dates.
    /// </summary>
    private List<DateTime> _currentVisibleDates;
    private RelayCommand _increaseZoomScaleCommand;
    public RelayCommand IncreaseZoomScaleCommand
    {
        get
        {
            return _increaseZoomScaleCommand ??= new RelayCommand(IncreaseZoomScaleCommandExecute, CanIncreaseZoomScaleCommand);
        }
    }
    private bool CanIncreaseZoomScaleCommand()
    {
        // Uses a strict comparison, so the command turns off exactly at 3.0. Starting from 2.95,
        // one step clamps to 3.0 and disables it.
        return this._settingsService.ScheduleZoomFactor < 3.0f;
    }
    private void IncreaseZoomScaleCommandExecute()
    {
        // The result is clamped to 3.0, because repeated +0.1 float steps may not land exactly on
        // the limit.
        _settingsService.ScheduleZoomFactor = Math.Min(3.0f, _settingsService.ScheduleZoomFactor + 0.1f);
        UpdateZoomControls();
    }

    private RelayCommand _decreaseZoomScaleCommand;
    public RelayCommand DecreaseZoomScaleCommand
    {
        get
        {
            return _decreaseZoomScaleCommand ??= new RelayCommand(DecreaseZoomScaleCommandExecute, CanDecreaseZoomScaleCommand);
        }
    }

    private bool CanDecreaseZoomScaleCommand()
    {
        return this._settingsService.ScheduleZoomFactor > 0.5f;
    }

    private void DecreaseZoomScaleCommandExecute()
    {
        // Starting from 0.55, one step gives Math.Max(0.5, 0.45), which is 0.5, and CanDecrease
        // then returns false.
        _settingsService.ScheduleZoomFactor = Math.Max(0.5f, _settingsService.ScheduleZoomFactor - 0.1f);
        UpdateZoomControls();
    }

    private void UpdateZoomControls()
    {
        // Writes the backing field directly so the generated ZoomFactor setter does not run. The
        // change is announced by hand below.
        this._zoomFactor = this._settingsService.ScheduleZoomFactor;

        OnPropertyChanged("IntervalHeight");
        OnPropertyChanged("ZoomFactor");

        // Both commands are re-evaluated after every step, because a step can re-enable the
        // opposite one at a limit.
        IncreaseZoomScaleCommand.NotifyCanExecuteChanged();
        DecreaseZoomScaleCommand.NotifyCanExecuteChanged();
    }

    private RelayCommand? _cancelDaysCommand;
    public RelayCommand CancelDaysCommand
    {
        get
        {
            return _cancelDaysCommand ??= new RelayCommand(CancelDaysCommandExecute);
        }
    }
    private async void CancelDaysCommandExecute()
    {
        var initialDateForDialog = GetInitialDateForDialog();
        // The true flag asks the factory for a cancel-days view model. The accept command passes
        // false, and both dialogs confirm through ConfirmCancelDaysCommand.
        var viewModel = _requestScopeFactory.CreateAcceptCancelDays(initialDateForDialog, true);
        await _contentDialogService.ShowAsync(viewModel, Resources.CancelDays, "AcceptCancelDaysTemplate", Resources.CancelDays, viewModel.ConfirmCancelDaysCommand, Resources.Cancel);
    }

    private RelayCommand? _acceptDaysCommand;
    public RelayCommand AcceptDaysCommand
    {
        get
        {
            return _acceptDaysCommand ??= new RelayCommand(AcceptDaysCommandExecute);
        }
    }
    private async void AcceptDaysCommandExecute()
    {
        var initialDateForDialog = GetInitialDateForDialog();
        var viewModel = _requestScopeFactory.CreateAcceptCancelDays(initialDateForDialog, false);
        await _contentDialogService.ShowAsync(viewModel, Resources.AcceptDays, "AcceptCancelDaysTemplate", Resources.AcceptDays, viewModel.ConfirmCancelDaysCommand, Resources.Cancel);
    }
    private RelayCommand? _showCalendarOptionsCommand;
    public RelayCommand ShowCalendarOptionsCommand
    {
        get
        {
            return _showCalendarOptionsCommand ??= new RelayCommand(ShowCalendarOptionsCommandExecute);
        }
    }
    private async void ShowCalendarOptionsCommandExecute()
    {
        // Shows the options template with no view model and no primary command, only a close
        // button.
        await _contentDialogService.ShowAsync(null, Resources.ScheduleOptions, "ScheduleOptionsTemplate", Resources.Close, null, false);
    }

    private RelayCommand? _showTodayCommand;
    public RelayCommand ShowTodayCommand
    {
        get
        {
            return _showTodayCommand ??= new RelayCommand(ShowTodayCommandExecute);
        }
    }
    private void ShowTodayCommandExecute()
    {
        // In week modes CurrentDate becomes today itself, not a Monday. StartDate still maps it to
        // that week's Monday.
        CurrentDate = DateTime.Today;
        Messenger.Send(new MoveToCalendarDateMessage(DateTime.Today));
    }
    private RelayCommand<string>? _changeCalendarModeCommand;
    public RelayCommand<string> ChangeCalendarModeCommand
    {
        get
        {
            return _changeCalendarModeCommand ??= new RelayCommand<string>(ChangeCalendarModeCommandExecute);
        }
    }
    /// <summary>
    /// Convert.ToInt32 returns 0 for a null string and throws FormatException for non-numeric text.
    /// The number is cast to the enum without checking that it names a mode.
    /// </summary>
    private void ChangeCalendarModeCommandExecute(string? calendarMode)
    {
        CalendarMode = (CalendarMode)Convert.ToInt32(calendarMode);
    }
    private RelayCommand? _nextPageCommand;
    public RelayCommand NextPageCommand
    {
        get
        {
            return _nextPageCommand ??= new RelayCommand(NextPageCommandExecute);
        }
    }
    private void NextPageCommandExecute()
    {
        switch (CalendarMode)
        {
            case CalendarMode.Day:
                CurrentDate = CurrentDate.AddDays(1);
                break;
            case CalendarMode.WorkWeek:
                // All three week modes move 7 days, whether 5, 6 or 7 days are visible, so each
                // page starts one week later.
                CurrentDate = CurrentDate.AddDays(7);
                break;
            case CalendarMode.Week:
                CurrentDate = CurrentDate.AddDays(7);
                break;
            case CalendarMode.SixDayWeek:
                CurrentDate = CurrentDate.AddDays(7);
                break;
            case CalendarMode.Month:
                // AddMonths clamps the day of the month, so the 31st moved into a 30-day month
                // becomes the 30th and stays the 30th when moved back.
                CurrentDate = CurrentDate.AddMonths(1);
                break;
        }
    }
    private RelayCommand? _previousPageCommand;
    public RelayCommand PreviousPageCommand
    {
        get
        {
            return _previousPageCommand ??= new RelayCommand(PreviousPageCommandExecute);
        }
    }
    private void PreviousPageCommandExecute()
    {
        switch (CalendarMode)
        {
            case CalendarMode.Day:
                CurrentDate = CurrentDate.AddDays(-1);
                break;
            case CalendarMode.WorkWeek:
                CurrentDate = CurrentDate.AddDays(-7);
                break;
            case CalendarMode.Week:
                CurrentDate = CurrentDate.AddDays(-7);
                break;
            case CalendarMode.SixDayWeek:
                CurrentDate = CurrentDate.AddDays(-7);
                break;
            case CalendarMode.Month:
                CurrentDate = CurrentDate.AddMonths(-1);
                break;
        }
    }

    private RelayCommand? _addAppointmentCommand;
    public RelayCommand AddAppointmentCommand
    {
        get
        {
            return _addAppointmentCommand ??= new RelayCommand(addAppointmentCommandExecute);
        }
    }
    private async void addAppointmentCommandExecute()
    {
        // Passes the mode and page date to the shared Commands helper, which picks the dialog's
        // starting date.
        await Commands.AddAppointmentCommand(_navigationService, _requestScopeFactory, _contentDialogService, this.CalendarMode, this.CurrentDate);
    }
    private RelayCommand<CourseViewModel>? _addLessonCommand;
    public RelayCommand<CourseViewModel> AddLessonCommand
    {
        get
        {
            // CanAddLessonCommand is re-evaluated when IsAddingLesson changes and when a course is
            // added or deleted.
            return _addLessonCommand ??= new RelayCommand<CourseViewModel>(AddLessonCommandExecute, CanAddLessonCommand);
        }
    }
    /// <summary>
    /// Also requires at least one course to exist. Course added and deleted messages refresh this
    /// check.
    /// </summary>
    private bool CanAddLessonCommand(CourseViewModel course)
    {
        return !_isAddingLesson && this._dataService.GetCourses(false, false).Any();
    }
    private RelayCommand<AppointmentViewModel>? _extendAppointmentRuleCommand;
    public RelayCommand<AppointmentViewModel> ExtendAppointmentRuleCommand
    {
        get
        {
            return _extendAppointmentRuleCommand ??= new RelayCommand<AppointmentViewModel>(ExtendAppointmentRuleCommandExecute, CanExtendAppointmentRuleCommand);
        }
    }

    /// <summary>
    /// Local appointments without a course, and lessons of visible courses, can be extended. Hidden
    /// courses cannot be.
    /// </summary>
    private bool CanExtendAppointmentRuleCommand(AppointmentViewModel? appointment)
    {
        if (appointment != null)
        {
            // A null parameter gives false, so the command stays disabled until an appointment is
            // bound.
            var course = this._dataService.GetCourse(appointment.Appointment);
            return course == null || !course.isHidden;
        }

        return false;
    }

    private async void ExtendAppointmentRuleCommandExecute(AppointmentViewModel appointmentViewModel)
    {
        var appointment = appointmentViewModel.Appointment;
        // The frequency is read from the appointment's rule, so the new entry repeats on the same
        // pattern.
        var appointmentRule = _dataService.GetAppointmentRule(appointment);

        var course = _dataService.GetCourse(appointment);

        var frequency = (AppointmentRuleRepetitionEnum)appointmentRule.frequency;
        // The new occurrence starts at the next date after the appointment's first day for its
        // repetition frequency.
        var nextExecution = _dataService.CalculateNextDateTime(frequency, appointment.firstDay);

        if (course == null)
        {
            // An appointment with no course opens the appointment dialog, filled with its title,
            // frequency and location.
            var viewModel = _requestScopeFactory.CreateAddAppointment(nextExecution);
            viewModel.Title = appointment.descriptionShort;
            viewModel.SelectedFrequency = frequency;

            // All-day appointments skip the time setup, so the new entry is all-day as well.
            if(!appointment.isAllDay)
            {
                viewModel.SetTimeCommand.Execute(null);
                viewModel.StartsAtTime = appointment.startTime;
                viewModel.EndsAtTime = appointment.endTime;
            }

            viewModel.Location = appointment.room;

            await this._contentDialogService.ShowAsync(viewModel, Resources.AddAppointment, "AddAppointmentTemplate",
                Resources.Add, viewModel.SaveCommand, Resources.Cancel);

        }
        else
        {
            var viewModel = _requestScopeFactory.CreateAddLesson(null, nextExecution);
            // The course is matched by id in the dialog's own list. If that list does not contain
            // it, SelectedCourse is null.
            viewModel.SelectedCourse = viewModel.Courses.FirstOrDefault(course_ => course_.Course.id == course.id);
            viewModel.SelectedFrequency = frequency;
            // Unlike the appointment branch, lessons always take the original start and end times,
            // and they also copy the double-lesson flag from the rule.
            viewModel.SetTimeCommand.Execute(null);
            viewModel.StartsAtTime = appointment.startTime;
            viewModel.EndsAtTime = appointment.endTime;
            viewModel.Room = appointment.room;
            viewModel.IsDouble = appointmentRule.isDouble;

            await this._contentDialogService.ShowAsync(viewModel, Resources.AddLesson,
                    "AddLessonTemplate", Resources.Add, viewModel.SaveCommand, Resources.Cancel);
        }

    }

    /// <summary>
    /// IsAddingLesson disables the command until the dialog flow finishes, which prevents opening
    /// it twice.
    /// </summary>
    private async void AddLessonCommandExecute(CourseViewModel? course)
    {
        IsAddingLesson = true;
        await Commands.AddLessonCommand(_navigationService, _requestScopeFactory, _contentDialogService, this.CalendarMode, this.CurrentDate, course?.Course);
        IsAddingLesson = false;
    }

    private RelayCommand? _connectToCalendarCommand;
    public RelayCommand ConnectToCalendarCommand
    {
        get
        {
            return _connectToCalendarCommand ??= new RelayCommand(ConnectToCalendarCommandExecute, CanConnectToCalenderCommand);
        }
    }
    private bool CanConnectToCalenderCommand()
    {
        return !IsSignedIn;
    }
    private async void ConnectToCalendarCommandExecute()
    {
        // The view model itself is the dialog content, and its primary button runs
        // ConfirmConnectionToCalendarCommand.
        await this._contentDialogService.ShowAsync(this, Resources.ConnectToCalendarHeader, "ConnectToCalendarTemplate", Resources.Connect, ConfirmConnectionToCalendarCommand, Resources.Cancel);
    }
    private RelayCommand? _disconnectFromCalendarCommand;
    public RelayCommand DisconnectFromCalendarCommand
    {
        get
        {
            return _disconnectFromCalendarCommand ??= new RelayCommand(DisconnectFromCalendarCommandExecute, CanDisconnectFromCalendarCommand);
        }
    }
    private bool CanDisconnectFromCalendarCommand()
    {
        return IsSignedIn;
    }
    public async void DisconnectFromCalendarCommandExecute()
    {
        // Clearing the refresh token is what makes IsSignedIn false at the next start, because the
        // constructor derives it from this token.
        this._settingsService.CalendarRefreshToken = string.Empty;
        // Cached cloud results are dropped so a later sign-in with another account cannot show the
        // old events.
        await _cachingService.InvalidateAllStartingWith("cloudschedule");
        // IsSignedIn is cleared before the reload, so LoadSchedule skips the cloud fetch and shows
        // local appointments only.
        IsSignedIn = false;

        // _currentVisibleDates is whatever the last LoadSchedule stored, so the same range is
        // reloaded.
        await this.LoadSchedule(_currentVisibleDates);
    }

    private RelayCommand? _refreshCalendarCommand;
    public RelayCommand RefreshCalendarCommand
    {
        get
        {
            return _refreshCalendarCommand ??= new RelayCommand(RefreshCalendarCommandExecute, CanRefreshCalendarCommand);
        }
    }
    private bool CanRefreshCalendarCommand()
    {
        return IsSignedIn && !this._isRefreshingCalendar;
    }

    private async void RefreshCalendarCommandExecute()
    {
        // The flag disables Refresh and Choose calendars while a refresh runs. The finally block
        // re-enables them even if loading throws.
        this._isRefreshingCalendar = true;

        try
        {
            // Disables Refresh straight away, so a second click cannot start an overlapping
            // refresh.
            this.RefreshCalendarCommand.NotifyCanExecuteChanged();
            var calendarIds = _settingsService.GetCalendarIds();
            if (calendarIds?.Length > 0)
            {
                foreach (var calendarId in calendarIds)
                {
                    // The keys must match those the calendar services build for the cache: the
                    // prefix, the calendar id, then both range ends in sortable "s" format. A
                    // mismatch leaves stale entries in place. This assumes a prior LoadSchedule
                    // set the visible dates.
                    var itemKey = "cloudschedule" + calendarId + _currentVisibleDates.First().ToString("s") + _currentVisibleDates.Last().Add(new TimeSpan(23, 59, 59)).ToString("s");
                    await _cachingService.Invalidate(itemKey);
                }
            }
            else
            {
                // With no stored calendar ids, the key has no id and follows the default-query
                // form. The "s" format gives yyyy-MM-ddTHH:mm:ss text for both ends.
                var itemKey = "cloudschedule" + _currentVisibleDates.First().ToString("s") + _currentVisibleDates.Last().Add(new TimeSpan(23, 59, 59)).ToString("s");
                await _cachingService.Invalidate(itemKey);
            }

            await this.LoadSchedule(_currentVisibleDates);
            // This instance also receives the message, so its UpdateSchedule handler reloads the
            // agenda after the visible range has been reloaded.
            this.Messenger.Send(new UpdateScheduleMessage());
        }
        finally
        {
            this._isRefreshingCalendar = false;
            this.RefreshCalendarCommand.NotifyCanExecuteChanged();
            this.ChooseCalendarsCommand.NotifyCanExecuteChanged();
        }
    }
    private RelayCommand? _confirmConnectionToCalendarCommand;
    public RelayCommand ConfirmConnectionToCalendarCommand
    {
        get
        {
            return _confirmConnectionToCalendarCommand ??= new RelayCommand(ConfirmConnectionToCalendarCommandExecute);
        }
    }
    private async void ConfirmConnectionToCalendarCommandExecute()
    {
        // ConfirmConnectionToCalendar only ever sets IsSignedIn to false. The true value comes
        // from UpdateSignInStatusMessageReceived or ContinueBrowserLogin.
        await ConfirmConnectionToCalendar();

        await this.LoadSchedule(_currentVisibleDates);
    }
    private RelayCommand? _chooseCalendarsCommand;
    public RelayCommand ChooseCalendarsCommand
    {
        get
        {
            return _chooseCalendarsCommand ??= new RelayCommand(ChooseCalendarsCommandExecute, CanChooseCalendarsCommand);
        }
    }
    private bool CanChooseCalendarsCommand()
    {
        return IsSignedIn && !_isRefreshingCalendar;
    }
    /// <summary>
    /// Shows the chooser only after a successful token refresh. Selections are saved only when the
    /// primary button closes the dialog. That same button is bound to the refresh command.
    /// </summary>
    private async void ChooseCalendarsCommandExecute()
    {
        // ConfirmConnectionToCalendar calls this method directly, without going through
        // CanExecute, so sign-in is checked again here.
        if (_isSignedIn)
        {
            var loginSuccessful = await this._oauthLoginService.RefreshAccessToken(SelectedProvider as IOAuthService, OAuthLoginCause.SignInToCalendar);

            if (loginSuccessful)
            {
                var viewModel = _requestScopeFactory.CreateChooseCalendars(SelectedProvider.CloudProvider);
                var result = await _contentDialogService.ShowAsync(viewModel, Resources.ChooseCalendars, "ChooseCalendarsTemplate", Resources.Choose, RefreshCalendarCommand, Resources.Cancel);
                if (result == DialogResult.Primary)
                {
                    // The selections are saved only after ShowAsync returns with the primary
                    // result. Cancel leaves the stored calendars as they were.
                    this._settingsService.Calendars = viewModel.SelectedCalendarsToSettings();
                }
            }
        }
    }

    public async Task ConfirmConnectionToCalendar()
    {
        if (!this._networkService.IsNetworkAvailable())
        {
            // Without a network connection, a message box is shown and the sign-in state is left
            // unchanged.
            await this._messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
            return;
        }

        try
        {
            // Any login failure is treated as not signed in. The calendar chooser is started
            // without awaiting, so this method returns before the user has chosen.
            await this._oauthLoginService.Login(SelectedProvider as IOAuthService, OAuthLoginCause.SignInToCalendar);
            // Every cached cloud result is dropped, so events from an earlier account cannot
            // reappear.
            await this._cachingService.InvalidateAllStartingWith("cloudschedule");
            this.ChooseCalendarsCommandExecute();
        }
        catch (Exception)
        {
            this.IsSignedIn = false;
        }
    }

    /// <summary>
    /// Finishes a browser OAuth redirect using the state and code verifier stored when the login
    /// began.
    /// </summary>
    public async Task ContinueBrowserLogin(Uri uri)
    {
        // The stored state and code verifier are passed together with the redirect URI so the
        // service can finish the login.
        var response = this.SelectedCloudService.ContinueLogin(uri, this._settingsService.OAuthLoginState, this._settingsService.OAuthLoginCodeVerifier);
        var success = await this._oauthLoginService.ContinueOAuthLogin(this.SelectedCloudService as IOAuthService, response, OAuthLoginCause.SignInToCalendar);
        if (success)
        {
            this.IsSignedIn = true;
            // The refresh clears the cache for the visible range and reloads, so it relies on an
            // earlier LoadSchedule having set those dates.
            this.RefreshCalendarCommandExecute();
        }
    }


    private string GetWeekHeader()
    {
        // Compares the Monday of CurrentDate's week with the Mondays of this week, last week and
        // next week. Any other week falls back to the name of CurrentDate's month.
        if (CurrentDate.StartOfWeek(DayOfWeek.Monday) == DateTime.Today.StartOfWeek(DayOfWeek.Monday))
            return Resources.CalendarThisWeek;
        else if (CurrentDate.StartOfWeek(DayOfWeek.Monday) == DateTime.Today.AddDays(-7).StartOfWeek(DayOfWeek.Monday))
            return Resources.CalendarLastWeek;
        else if (CurrentDate.StartOfWeek(DayOfWeek.Monday) == DateTime.Today.AddDays(7).StartOfWeek(DayOfWeek.Monday))
            return Resources.CalendarNextWeek;
        else
            return GetMonthHeader();
    }

    private string GetMonthHeader()
    {
        // A week that spans two months takes its label from CurrentDate's month, not StartDate's.
        return string.Format("{0} {1}", DateTimeFormatInfo.CurrentInfo.MonthNames[CurrentDate.Month - 1], CurrentDate.Year);
    }

    public DayViewModel GetDay(DateTime date)
    {
        // Every call gives a new DayViewModel, so the agenda's group keys are instances and not
        // dates.
        return _requestScopeFactory.CreateDay(date);
    }

    /// <summary>
    /// Serialises agenda reloads. UpdateSchedule starts this without awaiting, so several messages
    /// in quick succession queue here instead of overwriting AgendaDays concurrently.
    /// </summary>
    public async Task LoadAgendaDays()
    {
        await _mutex.WaitAsync();
        try
        {
            // HasAgenda is forced true while loading, then set to the real value once the groups
            // are known.
            _hasAgenda = true;
            // This first notification fires on the calling thread, before the load starts.
            OnPropertyChanged("HasAgenda");

            AgendaDays = await GetAgendaDays();

            // Set from the finished groups. An agenda with no appointments in its 30 days gives
            // false.
            _hasAgenda = AgendaDays.Count > 0;
            _dispatcherService.BeginInvoke(() =>
            {
                OnPropertyChanged("HasAgenda");
            });

            // Runs inside the semaphore after AgendaDays is assigned, because it searches those
            // groups.
            await CheckForCurrentLessonNavigation();
        }
        finally
        {
            // The release is in a finally block, so a failed load does not block every later
            // agenda load.
            _mutex.Release();
        }
    }

    /// <summary>
    /// Runs at most once per view model lifetime. The flag is set before any await, so a second
    /// agenda load cannot trigger navigation again.
    /// </summary>
    private async Task CheckForCurrentLessonNavigation()
    {
        if (!_lessonNavigationOnStartupFinished && _settingsService.NavigateToCurrentLesson)
        {
            _lessonNavigationOnStartupFinished = true;
            // Finds today's group by its day's date. With no appointments today there is no group
            // and no navigation.
            var today = AgendaDays?.Where(agendaDay => agendaDay.Day.Date == DateTime.Today).FirstOrDefault();
            if (today != null)
            {
                // The appointments are fetched again from the day view model rather than taken
                // from the group's items.
                var appointments = await today.Day.GetAppointments();

                // An appointment counts as current when now lies between its first and last day
                // with time, inclusive at both ends. The first such match wins.
                var currentLesson = appointments.Where(appointment => appointment.Appointment.FirstDayWithTime <= DateTime.Now && appointment.Appointment.LastDayWithTime >= DateTime.Now).FirstOrDefault();
                if (currentLesson != null && currentLesson.Appointment.id != _lastNavigatedAppointment)
                {
                    _lastNavigatedAppointment = currentLesson.Appointment.id;
                    // The show command runs on the UI thread through the dispatcher.
                    _dispatcherService.BeginInvoke(() =>
                    {
                        try
                        {
                            currentLesson?.ShowAppointmentCommand.Execute(null);
                        }
                        catch (Exception)
                        {
                            // If opening the lesson throws, the preference is switched off, so
                            // later runs never try again.
                            _settingsService.NavigateToCurrentLesson = false;
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Builds the agenda from the 30 days starting today. Days with no appointments produce no
    /// group, so the result can be empty even though 30 days were queried.
    /// </summary>
    private async Task<ObservableCollection<AppointmentsDayGroup>> GetAgendaDays()
    {
        _agendaLoadingDate = DateTime.Today.Date;

        DateTime currentDate = _agendaLoadingDate.Value;
        List<AppointmentViewModel> appointments = new List<AppointmentViewModel>();

        var daysShown = 30;
        for (int i = 0; i < daysShown; i++)
        {
            // A null day is skipped and adds nothing, but the loop still moves on to the next
            // date.
            var day = GetDay(currentDate);

            if (day != null)
            {
                // ConfigureAwait(false) means the rest of this loop may run off the UI thread.
                // That is why LoadAgendaDays raises its second HasAgenda change through the
                // dispatcher.
                var appointmentsForDay = await day.GetAppointments().ConfigureAwait(false);

                foreach (var appointment in appointmentsForDay)
                {
                    // GroupBy below keys on this Day instance, so every appointment of a day must
                    // point at the same DayViewModel to end up in one group.
                    appointment.Day = day;
                    var grades = string.Empty;
                    // The out parameter receives the grade text, and GradeText is assigned only
                    // when HasGrades is true.
                    appointment.HasGrades = this._dataService.HasGrades(appointment.Appointment, out grades);
                    if (appointment.HasGrades)
                    {
                        appointment.GradeText = grades;
                    }
                }

                appointments.AddRange(appointmentsForDay);
            }
            currentDate = currentDate.AddDays(1);
        }

        // Groups keep the order in which days were first seen, which is chronological because the
        // loop walks forward one day at a time.
        var appointmentsGroupedByDay = appointments.GroupBy(appointment => appointment.Day);

        // Each group wraps one grouping together with its DayViewModel key.
        return new ObservableCollection<AppointmentsDayGroup>(appointmentsGroupedByDay.Select(dayGroup => new AppointmentsDayGroup(dayGroup, dayGroup.Key)));
    }


    /// <summary>
    /// Not awaited. The mutex in LoadAgendaDays orders overlapping calls.
    /// </summary>
    private void UpdateSchedule()
    {
        LoadAgendaDays();

        // Raised even when nothing changed, so bindings read the date values again after an edit
        // or reload.
        OnPropertyChanged("CurrentDate");
        OnPropertyChanged("StartDate");
    }

    private void UpdateScheduleMessageReceived(UpdateScheduleMessage msg)
    {
        UpdateSchedule();
    }

    private void CloseScheduleEditView()
    {
        UpdateSchedule();
    }

    private void CloseDialogMessageReceived(CloseDialogMessage msg)
    {
        // Only the add-appointment and add-lesson dialogs trigger an agenda reload when they
        // close. Other dialogs are ignored.
        if (msg.Sender is AddAppointmentViewModel || msg.Sender is AddLessonViewModel)
        {
            CloseScheduleEditView();
        }
    }

    private void OnCourseDeleted(Course course)
    {
        // Only the lesson command's enabled state depends on how many courses exist, so nothing
        // else is refreshed.
        AddLessonCommand.NotifyCanExecuteChanged();
    }

    private void OnCourseAddedMessageReceived(CourseAddedMessage msg)
    {
        AddLessonCommand.NotifyCanExecuteChanged();
    }

    private void OnDemoDataRemovedMessage(DemoDataRemovedMessage msg)
    {
        UpdateSchedule();
    }

    public async Task CheckForHolidays()
    {
        // Asked only once, and only when the language is "de". The flag is set whatever the user
        // answers.
        if (!_settingsService.CheckForHolidaysPerformed && _settingsService.Language == "de")
        {
            var result = await _messageBoxService.ShowAsync(Resources.HolidaysConfirmation, Resources.Holidays, MessagingButtons.YesNo);
            if (result == MessagingResult.Yes)
            {
                // Execute starts the async dialog without waiting for it, so the flag below is set
                // while the dialog is still open.
                ShowCalendarOptionsCommand.Execute(null);
            }
            _settingsService.CheckForHolidaysPerformed = true;
        }
    }

    /// <summary>
    /// Matches on appointment id across all agenda groups, so every entry sharing that id is reset.
    /// </summary>
    private void ResetAppointmentMessage(ResetAppointmentMessage msg)
    {
        // Before the first agenda load AgendaDays is null, and the message has no effect.
        if (AgendaDays != null)
        {
            foreach (var group in AgendaDays)
            {
                foreach (var appointment in group)
                {
                    if (appointment.Appointment.id == msg.Appointment.id)
                    {
                        appointment.Reset(msg.Appointment, msg.ResetGrades);
                    }
                }
            }
        }
    }

    private DateTime GetInitialDateForDialog()
    {
        // The shared helper decides the dialog's starting date from the navigation service, the
        // mode and the page date.
        return Commands.GetInitialDateForDialog(this._navigationService, this.CalendarMode, this.CurrentDate);
    }

    /// <summary>
    /// Only reacts to calendar sign-ins. Other OAuth causes share this message.
    /// </summary>
    private void UpdateSignInStatusMessageReceived(UpdateSignInStatusMessage msg)
    {
        if (msg.Cause != OAuthLoginCause.SignInToCalendar)
        {
            return;
        }

        // Re-derives sign-in state from the stored refresh token, then raises the notifications
        // on the UI thread because this message may arrive from a background thread.
        this._isSignedIn = !string.IsNullOrEmpty(_settingsService.CalendarRefreshToken);

        _dispatcherService.BeginInvoke(() =>
        {
            OnPropertyChanged("IsSignedIn");
            // notify conencte command as well
            ConnectToCalendarCommand.NotifyCanExecuteChanged();
            DisconnectFromCalendarCommand.NotifyCanExecuteChanged();
            RefreshCalendarCommand.NotifyCanExecuteChanged();
            ChooseCalendarsCommand.NotifyCanExecuteChanged();
        });
    }

    public bool CanNavigateLateral()
    {
        // Always allows lateral navigation away from the schedule.
        return true;
    }

    /// <summary>
    /// Builds new appointment view models on every call. It must follow a LoadSchedule, because
    /// VisibleAppointments is null before then.
    /// </summary>
    public ObservableCollection<AppointmentViewModel> GetVisibleAppointments()
    {
        // Each item goes through the factory with its course, appointment, rule and cloud flag, so
        // cloud items stay marked in the new view models.
        return new ObservableCollection<AppointmentViewModel>(
            this.VisibleAppointments.Select(
            x => this._requestScopeFactory.CreateAppointment(x.Course, x.Appointment, x.AppointmentRule, x.IsCloudAppointment)));
    }



    /// <summary>
    /// Initial count 1, so only one agenda load runs at a time.
    /// </summary>
    private SemaphoreSlim _mutex = new SemaphoreSlim(1);
}
