using Core.Services;
using DrateTo.Common.Services;
using DrateTo.CrossPlatform.Services;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherApp.ViewModels;
using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models.Factories;
using DrateTo.TeacherStudio.Services;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;
using TeacherStudio.Core.Services;

namespace DrateTo.TeacherStudio
{
    /// <summary>
    /// Holds the one container for the whole process. Types are registered once in Init, and
    /// instances are then handed out through GetService.
    /// </summary>
    public static class IoC
    {
        /// <summary>
        /// This is static and created when the class is first used. Callers can therefore add
        /// registrations through Services before Init builds the provider.
        /// </summary>
        private static ServiceCollection _services = new ServiceCollection();
        public static bool IsInitialized { get; private set; }

        private static IServiceProvider _serviceProvider;

        /// <summary>
        /// The same collection that Init builds from. Changes made here only count when they are
        /// made before Init.
        /// </summary>
        public static ServiceCollection Services { get => _services; }

        /// <summary>
        /// Builds the container on the first call and ignores every later call. Any extra
        /// registrations made through Services must be added before this call.
        /// </summary>
        public static void Init()
        {
            // A repeated Init returns here, so the singletons already handed out stay the same
            // instances for the life of the process.
            if (IsInitialized)
            {
                return;
            }

            // The order of the registration steps does not matter for resolving. The container
            // looks up constructor dependencies only when an instance is first requested, not
            // while types are being added.
            RegisterCoreServices();

            RegisterViewModels();

            // Once the provider is built it keeps its own copy of the registrations, so anything
            // added to Services after this line is never resolved by GetService. IsInitialized is
            // set only after the build succeeds, so if the build throws, a later Init call runs
            // the registration steps again.
            _serviceProvider = _services.BuildServiceProvider();
            IsInitialized = true;
        }

        /// <summary>
        /// Every shared service is registered as a singleton. Each service is created once, on its
        /// first request, and that same instance is then returned to every caller and constructor
        /// for as long as the provider lives.
        /// </summary>
        private static void RegisterCoreServices()
        {
            _services.AddSingleton<LocalizedStrings>();
            _services.AddSingleton<IMicrosoftLiveService, MicrosoftOneDriveService>();
            _services.AddSingleton<IGoogleDriveService, GoogleDriveService>();
            _services.AddSingleton<INewGoogleDriveService, NewGoogleDriveService>();
            _services.AddSingleton<ICSVParserService, CSVParserService>();
            _services.AddSingleton<IOneNoteService, OneNoteService>();
            _services.AddSingleton<IOutlookService, OutlookService>();
            _services.AddSingleton<IGoogleCalendarService, GoogleCalendarService>();
            _services.AddSingleton<INewGoogleCalendarService, NewGoogleCalendarService>();
            _services.AddSingleton<ITeacherStudioSettingsService, TeacherStudioSettingsService>();

            // These types share their singleton dependencies. A service that takes IDataService,
            // for example, receives the same instance that GetService<IDataService> returns.
            _services.AddSingleton<IDataService, DataService>();
            _services.AddSingleton<ICommandService, CommandService>();
            _services.AddSingleton<IQueryService, QueryService>();
            _services.AddSingleton<IGradingDataService, GradingDataService>();
            _services.AddSingleton<IGradeCalculationService, GradeCalculationService>();

            _services.AddSingleton<ICourseDataService, CourseDataService>();
            _services.AddSingleton<ICourseMembershipDataService, CourseMembershipDataService>();
            _services.AddSingleton<IAttendancesDataService, AttendancesDataService>();
            _services.AddSingleton<IScheduleDataService, ScheduleDataService>();

            _services.AddSingleton<ICachingService, FileCachingService>();
            _services.AddSingleton<IHtmlParserService, HtmlParserService>();
            _services.AddSingleton<IHttpClientService, HttpClientService>();
            _services.AddSingleton<IWebDavService, WebDavService>();
            _services.AddSingleton<ILoggingService, LoggingService>();

            _services.AddSingleton<TokenHelper>();
            _services.AddSingleton<IStudentImageService, StudentImageService>();

            _services.AddSingleton<IFeatureFlagService, FeatureFlagService>();

            _services.AddSingleton<ITeacherStudioLicenseService, TeacherStudioLicenseService>();
            _services.AddSingleton<IAnalyticsService, AnalyticsService>();

            _services.AddSingleton<IEventCreatorService, EventCreatorService>();
            _services.AddSingleton<IAutoSyncService, AutoSyncService>();

            _services.AddSingleton<ApplicationStateService>();
            _services.AddSingleton<LegacyViewModelsHelper>();

            _services.AddSingleton<IRequestScopeFactory, RequestScopeFactory>();
            _services.AddSingleton<IModelFactory, ModelFactory>();

            // The sync state is a singleton, so the backup service, the sync service and the view
            // models that resolve ISyncState all see one shared state object.
            _services.AddSingleton<ISyncState, SyncState>();
            _services.AddSingleton<IBackupService, BackupService>();
            _services.AddSingleton<ISyncService, SyncService>();
            _services.AddSingleton<IOauthLoginService, OAuthLoginService>();
            _services.AddSingleton<IDemoDataService, DemoDataService>();
        }

        /// <summary>
        /// The screen models fall into two groups. Long-lived screens and shared state are
        /// singletons. Dialogs, rows, cells and list items are transient, so each request builds a
        /// new instance.
        /// </summary>
        private static void RegisterViewModels()
        {
            // These singletons keep their state between navigations. Resolving one of these models
            // twice gives the same object.
            _services.AddSingleton<MainViewModel>();
            _services.AddSingleton<SearchViewModel>();
            _services.AddSingleton<ContactPresetsViewModel>();

            _services.AddSingleton<ScheduleViewModel>();
            // StateManager is a singleton, so every model that takes it in its constructor shares
            // one instance.
            _services.AddSingleton<StateManager>();
            _services.AddSingleton<SettingsViewModel>();
            _services.AddSingleton<FeedbackViewModel>();
            _services.AddSingleton<SyncSettingsViewModel>();
            _services.AddSingleton<NotificationsSettingsViewModel>();
            _services.AddSingleton<OptionsSettingsViewModel>();
            _services.AddSingleton<ImportStudentsSettingsViewModel>();
            _services.AddSingleton<UpdateHistoryViewModel>();
            _services.AddSingleton<DebugSettingsViewModel>();

            _services.AddSingleton<StudentsMasterDetailViewModel>();
            _services.AddSingleton<LessonsMasterDetailViewModel>();
            _services.AddSingleton<CoursesMasterDetailViewModel>();
            _services.AddSingleton<AgendaViewModel>();
            _services.AddSingleton<AgendaMenuItemsCreator>();

            _services.AddSingleton<ShellSyncSettingsViewModel>();
            _services.AddSingleton<LicensingSettingsViewModel>();

            // Each request for a transient model creates a new, separate instance. A list that
            // needs one view model per row should resolve that type once per row.
            _services.AddTransient<ChecklistsSettingsViewModel>();
            _services.AddTransient<CourseViewModel>();
            _services.AddTransient<EditCourseViewModel>();
            _services.AddTransient<StudentViewModel>();
            _services.AddTransient<StudentInCourseViewModel>();
            _services.AddTransient<AddStudentToCourseViewModel>();
            _services.AddTransient<AddCourseViewModel>();
            _services.AddTransient<ContinueCourseViewModel>();
            _services.AddTransient<EmailContactViewModel>();
            _services.AddTransient<LessonPlaningViewModel>();
            _services.AddTransient<AddAppointmentViewModel>();
            _services.AddTransient<RescheduleAppointmentViewModel>();
            _services.AddTransient<HolidayViewModel>();
            _services.AddTransient<AppointmentViewModel>();
            _services.AddTransient<DayViewModel>();
            _services.AddTransient<AttendanceViewModel>();
            _services.AddTransient<AttendancesViewModel>();
            _services.AddTransient<EditAttendanceViewModel>();
            _services.AddTransient<AddGradeDialogViewModel>();
            _services.AddTransient<AddAttendanceDialogViewModel>();
            _services.AddTransient<RemarksViewModel>();
            _services.AddTransient<EditRemarkViewModel>();
            _services.AddTransient<StudentInCourseRemarkViewModel>();
            _services.AddTransient<StudentInCourseRemarksViewModel>();
            _services.AddTransient<GradingCategoryViewModel>();
            _services.AddTransient<EditGradingCategoryViewModel>();
            _services.AddTransient<EditFinalScoreViewModel>();
            _services.AddTransient<AddChildGradingCategoryViewModel>();
            _services.AddTransient<AddGradeViewModel>();
            _services.AddTransient<ChooseGradeViewModel>();
            _services.AddTransient<GradingTreeViewModel>();
            _services.AddTransient<GradeViewModel>();
            _services.AddTransient<GradeToChooseViewModel>();
            _services.AddTransient<AttendanceListViewModel>();
            _services.AddTransient<AttendanceListItemViewModel>();
            _services.AddTransient<ChecklistViewModel>();
            _services.AddTransient<ChecklistItemViewModel>();
            _services.AddTransient<TodoListViewModel>();
            _services.AddTransient<TodoListItemViewModel>();
            _services.AddTransient<AddTodoListViewModel>();
            _services.AddTransient<AddPreparationListViewModel>();
            _services.AddTransient<DummySelectionItemViewModel>();
            _services.AddTransient<TimeFilterViewModel>();
            _services.AddTransient<StudentsPickerViewModel>();
            _services.AddTransient<StudentToImportViewModel>();
            _services.AddTransient<StudentsPerformanceViewModel>();
            _services.AddTransient<StudentPerformanceViewModel>();
            _services.AddTransient<StudentPerformanceGradeViewModel>();
            _services.AddTransient<StudentInCourseGradesViewModel>();
            _services.AddTransient<StudentInCourseGradeNodeViewModel>();
            _services.AddTransient<OverwriteGradeViewModel>();
            _services.AddTransient<CommandViewModel>();
            _services.AddTransient<ChangePasswordViewModel>();
            _services.AddTransient<ExportCourseToExcelViewModel>();
            _services.AddTransient<DeleteTermViewModel>();
            _services.AddTransient<EditSeatingPlanViewModel>();
            _services.AddTransient<CourseAppointmentAttendancesViewModel>();
            _services.AddTransient<CourseAppointmentLessonPlanningViewModel>();
            _services.AddTransient<CourseAppointmentPreparationsViewModel>();
            _services.AddTransient<CourseAppointmentGradingViewModel>();
            _services.AddTransient<StudentInCourseAppointmentGradeViewModel>();
            _services.AddTransient<CourseAppointmentGradeViewModel>();
            _services.AddTransient<ChooseGradingCategoryViewModel>();
            _services.AddTransient<GradeToContinueViewModel>();
            _services.AddTransient<ProgressDialogViewModel>();
            _services.AddTransient<SelectOneNotePageViewModel>();
            _services.AddTransient<OneNoteNotebookViewModel>();
            _services.AddTransient<OneNotePageViewModel>();
            _services.AddTransient<OneNoteSectionViewModel>();
            _services.AddTransient<AcceptCancelDaysViewModel>();
            _services.AddTransient<OneNoteFileTagViewModel>();
            _services.AddTransient<RemarkStatusViewModel>();
            _services.AddTransient<RemarkStatusSumViewModel>();
            _services.AddTransient<ChooseRemarkStatusPictureViewModel>();
            _services.AddTransient<StudentPerformanceCellViewModel>();
            _services.AddTransient<StudentPerformanceGradeCellViewModel>();
            _services.AddTransient<ChooseCalendarsViewModel>();
            _services.AddTransient<ChangeLessonPlanQuickViewModel>();
            _services.AddTransient<AboutSettingsViewModel>();
            _services.AddTransient<CheckLoginPasswordViewModel>();
            _services.AddTransient<CourseAppointmentViewModel>();
            _services.AddTransient<AddLessonViewModel>();
            _services.AddTransient<PhoneContactViewModel>();
            // When a type is registered more than once, GetService returns the instance from the
            // last registration.
            _services.AddTransient<EmailContactViewModel>();
            _services.AddTransient<ChangeAppointmentLocationViewModel>();
            _services.AddTransient<ChangeAppointmentRuleLocationViewModel>();
            _services.AddTransient<ChangeAppointmentsLocationViewModel>();
            _services.AddTransient<ChangeAppointmentDayViewModel>();
            _services.AddTransient<ChangeAppointmentRuleDayViewModel>();
            _services.AddTransient<ChangeAppointmentsDayViewModel>();
            _services.AddTransient<ChangeAppointmentTimeViewModel>();
            _services.AddTransient<ChangeAppointmentRuleTimeViewModel>();
            _services.AddTransient<ChangeAppointmentsTimeViewModel>();
            _services.AddTransient<DeleteAppointmentViewModel>();
            _services.AddTransient<DeleteAppointmentRuleViewModel>();
            _services.AddTransient<DeleteAppointmentsViewModel>();
            _services.AddTransient<EditAppointmentTitleNotesViewModel>();
            _services.AddTransient<EditAppointmentRuleTitleNotesViewModel>();
            _services.AddTransient<EditAppointmentsTitleNotesViewModel>();
            _services.AddTransient<EditStudentViewModel>();
            _services.AddTransient<AddChecklistViewModel>();
            _services.AddTransient<ChooseTermViewModel>();
            _services.AddTransient<RemoveOverwrittenGradeViewModel>();
            _services.AddTransient<WebDavLoginViewModel>();
            _services.AddTransient<AddGradingKeyViewModel>();
            _services.AddTransient<EditGradingKeyViewModel>();
            _services.AddTransient<GradingKeysViewModel>();
            _services.AddTransient<GradingKeyViewModel>();
            _services.AddTransient<GradingKeySelectionViewModel>();
            _services.AddTransient<ChoosePointsViewModel>();
            // This is a second registration of the same type. As with any repeated registration,
            // GetService resolves the one added last.
            _services.AddTransient<WebDavLoginViewModel>();

            _services.AddTransient<StudentItemViewModel>();
            _services.AddTransient<StudentDetailViewModel>();
            _services.AddTransient<StudentDetailTermViewModel>();
            _services.AddTransient<StudentSortingViewModel>();
            _services.AddTransient<ItemFilterViewModel>();
            _services.AddTransient<ItemFilterCourseViewModel>();
            _services.AddTransient<StudentDetailGradesViewModel>();
            _services.AddTransient<StudentAvatarViewModel>();
            _services.AddTransient<StudentDetailContactInfoViewModel>();
            _services.AddTransient<PhoneContactInfoViewModel>();
            _services.AddTransient<EmailContactInfoViewModel>();
            _services.AddTransient<AddressContactInfoViewModel>();
            _services.AddTransient<StudentDetailGradeViewModel>();
            _services.AddTransient<CourseSelectionViewModel>();
            _services.AddTransient<StudentDetailHeaderViewModel>();
            _services.AddTransient<CourseTermViewModel>();
            _services.AddTransient<StudentDetailAttendanceSumViewModel>();
            _services.AddTransient<StudentDetailAttendanceRemarkStatusSumViewModel>();
            _services.AddTransient<StudentDetailLessonsViewModel>();
            _services.AddTransient<StudentDetailLessonViewModel>();
            _services.AddTransient<StudentDetailRemarkStatusViewModel>();
            _services.AddTransient<EditEmailContactInfoViewModel>();
            _services.AddTransient<EditPhoneContactInfoViewModel>();
            _services.AddTransient<AddEmailContactInfoViewModel>();
            _services.AddTransient<AddPhoneContactInfoViewModel>();
            _services.AddTransient<EditStudentNameViewModel>();

            _services.AddTransient<LessonItemViewModel>();
            _services.AddTransient<LessonDetailViewModel>();
            _services.AddTransient<LessonSortingViewModel>();
            _services.AddTransient<LessonDetailHeaderViewModel>();
            _services.AddTransient<RemarkStatusCellViewModel>();
            _services.AddTransient<LessonDetailTableViewModel>();
            _services.AddTransient<LessonDetailStudentRowViewModel>();
            _services.AddTransient<LessonDetailStudentCellViewModel>();
            _services.AddTransient<StudentCellViewModel>();
            _services.AddTransient<AttendanceStatusCellViewModel>();
            _services.AddTransient<HomeworkStatusCellViewModel>();
            _services.AddTransient<MaterialStatusCellViewModel>();
            _services.AddTransient<RemarksStatusCellViewModel>();
            _services.AddTransient<GradeCellViewModel>();
            _services.AddTransient<LessonDetailStudentHeaderViewModel>();
            _services.AddTransient<LessonDetailStudentGradeHeaderViewModel>();

            _services.AddTransient<CourseItemViewModel>();
            _services.AddTransient<CourseDetailViewModel>();
            _services.AddTransient<CourseSortingViewModel>();
            _services.AddTransient<CourseDetailHeaderViewModel>();
            _services.AddTransient<CourseDetailGradingTreeViewModel>();
            _services.AddTransient<CourseDetailGradingCategoryViewModel>();
            _services.AddTransient<CourseDetailTermViewModel>();
            _services.AddTransient<StudentPerformanceHeaderViewModel>();
            _services.AddTransient<AddGradeAtDateDialogViewModel>();
            _services.AddTransient<LessonDetailSeatingPlanViewModel>();
            _services.AddTransient<SetupAutoSyncViewModel>();

            _services.AddTransient<AgendaItemDayViewModel>();
            _services.AddTransient<AgendaItemAppointmentViewModel>();

            _services.AddTransient<EditReusableRemarksViewModel>();
        }

        /// <summary>
        /// Returns null for a type that was never registered, because GetService&lt;T&gt; does not
        /// throw in that case. If Init has not run yet, _serviceProvider is still null and this
        /// call throws a NullReferenceException.
        /// </summary>
        public static T GetService<T>()
        {
            return _serviceProvider.GetService<T>();
        }
    }
}
