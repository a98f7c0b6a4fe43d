using System.Collections.ObjectModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Microsoft.Extensions.DependencyInjection;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Resolves each view model from the container IoC builds, so it gets its services and the
/// lifetime IoC registered for it, and then hands it its entities through Init.
/// </summary>
public class RequestScopeFactory : IRequestScopeFactory
{
    /// <summary>
    /// Every view model and the IDataService are resolved from this provider, so their lifetimes
    /// follow its registrations, not this factory.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    public RequestScopeFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// The container builds the view model first, so its constructor sees only services and the
    /// entities arrive in Init afterwards. For a type registered as a singleton, each call runs
    /// Init again on the same instance and replaces what an earlier caller gave it.
    /// </summary>
    private T Create<T>(Action<T>? init = null) where T : notnull
    {
        // GetRequiredService throws InvalidOperationException for an unregistered T instead of
        // returning null, so a missing registration fails at this call and not later at the first
        // binding.
        var viewModel = _serviceProvider.GetRequiredService<T>();
        // A null init is for view models that need no entities; they come back as the container
        // built them.
        init?.Invoke(viewModel);
        return viewModel;
    }

    // Schedule and lessons
    public AppointmentViewModel CreateAppointment(Appointment appointment) => CreateAppointment(null, appointment, null, false);
    /// <summary>
    /// The shorter overloads pass null for what they lack and false for isCloudAppointment, so
    /// every appointment goes through the four-argument Init.
    /// </summary>
    public AppointmentViewModel CreateAppointment(Course course, Appointment appointment) => CreateAppointment(course, appointment, null, false);
    public AppointmentViewModel CreateAppointment(Course course, Appointment appointment, AppointmentRule appointmentRule) => CreateAppointment(course, appointment, appointmentRule, false);
    /// <summary>
    /// Only callers of this overload can mark an appointment as a cloud appointment; course and
    /// rule may be null here.
    /// </summary>
    public AppointmentViewModel CreateAppointment(Course? course, Appointment appointment, AppointmentRule? appointmentRule, bool isCloudAppointment) => Create<AppointmentViewModel>(vm => vm.Init(course, appointment, appointmentRule, isCloudAppointment));
    public DayViewModel CreateDay(DateTime date) => Create<DayViewModel>(vm => vm.Init(date));
    public ChangeLessonPlanQuickViewModel CreateChangeLessonPlanQuick(Appointment appointment) => Create<ChangeLessonPlanQuickViewModel>(vm => vm.Init(appointment));
    public EditAppointmentTitleNotesViewModel CreateEditAppointmentTitleNotes(Appointment appointment) => Create<EditAppointmentTitleNotesViewModel>(vm => vm.Init(appointment));
    public EditAppointmentRuleTitleNotesViewModel CreateEditAppointmentRuleTitleNotes(AppointmentRule appointmentRule) => Create<EditAppointmentRuleTitleNotesViewModel>(vm => vm.Init(appointmentRule));
    /// <summary>
    /// The plural Edit, Change and Delete factories take a rule and firstDay; the singular ones
    /// take a single appointment or a rule alone.
    /// </summary>
    public EditAppointmentsTitleNotesViewModel CreateEditAppointmentsTitleNotes(AppointmentRule appointmentRule, DateTime firstDay) => Create<EditAppointmentsTitleNotesViewModel>(vm => vm.Init(appointmentRule, firstDay));
    public ChangeAppointmentLocationViewModel CreateChangeAppointmentLocation(Appointment appointment) => Create<ChangeAppointmentLocationViewModel>(vm => vm.Init(appointment));
    public ChangeAppointmentRuleLocationViewModel CreateChangeAppointmentRuleLocation(AppointmentRule appointmentRule) => Create<ChangeAppointmentRuleLocationViewModel>(vm => vm.Init(appointmentRule));
    public ChangeAppointmentsLocationViewModel CreateChangeAppointmentsLocation(AppointmentRule appointmentRule, DateTime firstDay) => Create<ChangeAppointmentsLocationViewModel>(vm => vm.Init(appointmentRule, firstDay));
    public ChangeAppointmentDayViewModel CreateChangeAppointmentDay(Appointment appointment) => Create<ChangeAppointmentDayViewModel>(vm => vm.Init(appointment));
    public ChangeAppointmentRuleDayViewModel CreateChangeAppointmentRuleDay(AppointmentRule appointmentRule) => Create<ChangeAppointmentRuleDayViewModel>(vm => vm.Init(appointmentRule));
    public ChangeAppointmentsDayViewModel CreateChangeAppointmentsDay(AppointmentRule appointmentRule, DateTime firstDay) => Create<ChangeAppointmentsDayViewModel>(vm => vm.Init(appointmentRule, firstDay));
    public ChangeAppointmentTimeViewModel CreateChangeAppointmentTime(Appointment appointment) => Create<ChangeAppointmentTimeViewModel>(vm => vm.Init(appointment));
    public ChangeAppointmentRuleTimeViewModel CreateChangeAppointmentRuleTime(AppointmentRule appointmentRule) => Create<ChangeAppointmentRuleTimeViewModel>(vm => vm.Init(appointmentRule));
    public ChangeAppointmentsTimeViewModel CreateChangeAppointmentsTime(AppointmentRule appointmentRule, DateTime firstDay) => Create<ChangeAppointmentsTimeViewModel>(vm => vm.Init(appointmentRule, firstDay));
    public DeleteAppointmentViewModel CreateDeleteAppointment(Appointment appointment) => Create<DeleteAppointmentViewModel>(vm => vm.Init(appointment));
    public DeleteAppointmentRuleViewModel CreateDeleteAppointmentRule(AppointmentRule appointmentRule) => Create<DeleteAppointmentRuleViewModel>(vm => vm.Init(appointmentRule));
    public DeleteAppointmentsViewModel CreateDeleteAppointments(AppointmentRule appointmentRule, DateTime firstDay) => Create<DeleteAppointmentsViewModel>(vm => vm.Init(appointmentRule, firstDay));
    public AddAppointmentViewModel CreateAddAppointment(DateTime date) => Create<AddAppointmentViewModel>(vm => vm.Init(date));
    public AddLessonViewModel CreateAddLesson(Course? initialCourse, DateTime date) => Create<AddLessonViewModel>(vm => vm.Init(initialCourse, date));
    public AcceptCancelDaysViewModel CreateAcceptCancelDays(DateTime date, bool cancel) => Create<AcceptCancelDaysViewModel>(vm => vm.Init(date, cancel));
    public HolidayViewModel CreateHoliday(Holiday? holiday) => Create<HolidayViewModel>(vm => vm.Init(holiday));
    public ChooseCalendarsViewModel CreateChooseCalendars(CloudProvider cloudProvider) => Create<ChooseCalendarsViewModel>(vm => vm.Init(cloudProvider));
    public CourseAppointmentAttendancesViewModel CreateCourseAppointmentAttendances(Course course, Appointment appointment) => Create<CourseAppointmentAttendancesViewModel>(vm => vm.Init(course, appointment));
    public CourseAppointmentGradingViewModel CreateCourseAppointmentGrading(Course course, Appointment appointment) => Create<CourseAppointmentGradingViewModel>(vm => vm.Init(course, appointment));
    public CourseAppointmentLessonPlanningViewModel CreateCourseAppointmentLessonPlanning(Course course, Appointment appointment) => Create<CourseAppointmentLessonPlanningViewModel>(vm => vm.Init(course, appointment));
    public CourseAppointmentPreparationsViewModel CreateCourseAppointmentPreparations(Course course, Appointment appointment) => Create<CourseAppointmentPreparationsViewModel>(vm => vm.Init(course, appointment));
    public AddPreparationListViewModel CreateAddPreparationList(Course course, Appointment appointment) => Create<AddPreparationListViewModel>(vm => vm.Init(course, appointment));
    /// <summary>
    /// The argument order is list, then course, the reverse of most factories here.
    /// </summary>
    public TodoListViewModel CreateTodoList(Checklist todoList, Course course) => Create<TodoListViewModel>(vm => vm.Init(todoList, course));
    public OneNoteFileTagViewModel CreateOneNoteFileTag(OneNoteFileTag fileTag) => Create<OneNoteFileTagViewModel>(vm => vm.Init(fileTag));
    /// <summary>
    /// Init is async void and returns at its first await, so the view model comes back before
    /// Notebooks is filled; the list grows while the dialog is shown.
    /// </summary>
    public SelectOneNotePageViewModel CreateSelectOneNotePage(CourseAppointmentLessonPlanningViewModel lessonPlanning, Appointment appointment) => Create<SelectOneNotePageViewModel>(vm => vm.Init(lessonPlanning, appointment));

    // Courses
    public CourseViewModel CreateCourse(Course course) => Create<CourseViewModel>(vm => vm.Init(course));
    /// <summary>
    /// IDataService is resolved on each call, and whatever GetCourse returns for the id goes
    /// straight into CreateCourse and Init.
    /// </summary>
    public CourseViewModel CreateCourse(int courseId) => CreateCourse(_serviceProvider.GetRequiredService<IDataService>().GetCourse(courseId));

    /// <summary>
    /// Inactive courses are the earlier terms and the hidden courses. This schema keeps no blocker
    /// course (a blocker is an appointment rule without course), so includeBlockerCourse changes
    /// nothing.
    /// </summary>
    public ObservableCollection<CourseViewModel> CreateCourses(bool includeBlockerCourse, bool includeInactiveCourses) =>
        new(_serviceProvider.GetRequiredService<IDataService>().GetCourses(includeInactiveCourses, includeInactiveCourses).Select(CreateCourse));

    public DummySelectionItemViewModel CreateDummySelectionItem(string displayTitle) => Create<DummySelectionItemViewModel>(vm => vm.Init(displayTitle));
    public CourseItemViewModel CreateCourseItem(Course course) => Create<CourseItemViewModel>(vm => vm.Init(course));
    public CourseDetailViewModel CreateCourseDetail(IMasterDetail masterDetail, Course course) => Create<CourseDetailViewModel>(vm => vm.Init(masterDetail, course));
    public CourseDetailHeaderViewModel CreateCourseDetailHeader(Course course) => Create<CourseDetailHeaderViewModel>(vm => vm.Init(course));
    /// <summary>
    /// isRunningCourse and hasMultipleTerms are worked out by the caller; the view model takes them
    /// as given.
    /// </summary>
    public CourseDetailTermViewModel CreateCourseDetailTerm(Course course, bool isRunningCourse, bool hasMultipleTerms) => Create<CourseDetailTermViewModel>(vm => vm.Init(course, isRunningCourse, hasMultipleTerms));
    public CourseDetailGradingTreeViewModel CreateCourseDetailGradingTree(CourseGradingTreeAggregate courseGradingTree) => Create<CourseDetailGradingTreeViewModel>(vm => vm.Init(courseGradingTree));
    public CourseSortingViewModel CreateCourseSorting(IMasterDetail masterDetail) => Create<CourseSortingViewModel>(vm => vm.Init(masterDetail));
    public ItemFilterViewModel CreateItemFilter(string displayName) => Create<ItemFilterViewModel>(vm => vm.Init(displayName));
    public ItemFilterCourseViewModel CreateItemFilterCourse(Course course) => Create<ItemFilterCourseViewModel>(vm => vm.Init(course));
    public AddCourseViewModel CreateAddCourse() => Create<AddCourseViewModel>();
    public EditCourseViewModel CreateCourseEdit(Course course) => Create<EditCourseViewModel>(vm => vm.Init(course));
    public ContinueCourseViewModel CreateContinueCourse(Course course) => Create<ContinueCourseViewModel>(vm => vm.Init(course));
    public DeleteTermViewModel CreateDeleteTerm(Course course) => Create<DeleteTermViewModel>(vm => vm.Init(course));
    public ChooseTermViewModel CreateChooseTerm(Course course) => Create<ChooseTermViewModel>(vm => vm.Init(course));
    /// <summary>
    /// Takes a course view model rather than a Course, unlike the other course factories.
    /// </summary>
    public ExportCourseToExcelViewModel CreateExportToExcel(CourseViewModelBase course) => Create<ExportCourseToExcelViewModel>(vm => vm.Init(course));
    public CourseSelectionViewModel CreateCourseSelection(IList<Course> courses) => Create<CourseSelectionViewModel>(vm => vm.Init(courses));
    public CourseTermViewModel CreateCourseTerm(Course course) => Create<CourseTermViewModel>(vm => vm.Init(course));

    // Students and contacts
    public StudentViewModel CreateStudent(Student student) => Create<StudentViewModel>(vm => vm.Init(student));
    public StudentInCourseViewModel CreateStudentInCourse(Student student, Course course) => Create<StudentInCourseViewModel>(vm => vm.Init(student, course));
    public StudentItemViewModel CreateStudentItem(StudentCourseAggregate studentCourse) => Create<StudentItemViewModel>(vm => vm.Init(studentCourse));
    public StudentDetailViewModel CreateStudentDetail(IMasterDetail masterDetail, StudentCourseAggregate studentCourse) => Create<StudentDetailViewModel>(vm => vm.Init(masterDetail, studentCourse));
    public StudentDetailHeaderViewModel CreateStudentDetailHeader(StudentCourseAggregate studentCourse) => Create<StudentDetailHeaderViewModel>(vm => vm.Init(studentCourse));
    public StudentSortingViewModel CreateStudentSorting(IMasterDetail masterDetail) => Create<StudentSortingViewModel>();
    public StudentAvatarViewModel CreateStudentAvatar(Student student) => Create<StudentAvatarViewModel>(vm => vm.Init(student));
    public EditStudentNameViewModel CreateEditStudentName(Student student) => Create<EditStudentNameViewModel>(vm => vm.Init(student));
    public AddStudentToCourseViewModel CreateAddStudentToCourse(Course? course = null) => Create<AddStudentToCourseViewModel>(vm => vm.Init(course));
    public StudentsPickerViewModel CreateStudentsPicker() => Create<StudentsPickerViewModel>();

    // Contacts are stored with contactType "mail" or "phone".
    public ContactBaseViewModel CreateContact(Contact contact, bool isNew) => contact.contactType == "mail" ? CreateEmail(contact, isNew) : CreatePhone(contact, isNew);
    /// <summary>
    /// CreateContact reaches this only for contactType "mail"; the comparison is exact and
    /// case-sensitive.
    /// </summary>
    public EmailContactViewModel CreateEmail(Contact contact, bool isNew) => Create<EmailContactViewModel>(vm => vm.Init(contact, isNew));
    /// <summary>
    /// CreateContact sends every other contactType here, including null, "Mail" or any unknown
    /// value.
    /// </summary>
    public PhoneContactViewModel CreatePhone(Contact contact, bool isNew) => Create<PhoneContactViewModel>(vm => vm.Init(contact, isNew));
    public ContactPresetsViewModel CreateContactPresets() => Create<ContactPresetsViewModel>();

    // Grading, attendance and remarks
    public AddGradeDialogViewModel CreateAddGradeDialog(Course course, Appointment? appointment = null) => Create<AddGradeDialogViewModel>(vm => vm.Init(course, appointment));
    public AddGradeAtDateDialogViewModel CreateAddGradeAtDateDialog(Course course, GradingCriteria gradingCriteria) => Create<AddGradeAtDateDialogViewModel>(vm => vm.Init(course, gradingCriteria));
    public AddAttendanceDialogViewModel CreateAddAttendanceDialog(Course course) => Create<AddAttendanceDialogViewModel>(vm => vm.Init(course));
    public EditAttendanceViewModel CreateNewAttendanceEdit(Course course, Student student, Appointment appointment, Attendance attendance, CourseMembership membership) => Create<EditAttendanceViewModel>(vm => vm.Init(course, student, appointment, attendance, membership));
    public AttendanceStatusCellViewModel CreateAttendanceStatusCell(Course course, Student student, Appointment appointment, Attendance attendance) => Create<AttendanceStatusCellViewModel>(vm => vm.Init(course, student, appointment, attendance));
    /// <summary>
    /// students holds row view models the caller has already built, not Student entities.
    /// </summary>
    public LessonDetailSeatingPlanViewModel CreateLessonDetailSeatingPlan(Course course, List<LessonDetailStudentRowViewModel> students) => Create<LessonDetailSeatingPlanViewModel>(vm => vm.Init(course, students));
    public GradeCellViewModel CreateGradeCell(Course course, StudentLessonAggregate studentLessonAggregate, GradingSystemEnum gradingSystem, GradingKey gradingKey, GradingCriteria gradingCriteria, GradingRecord gradingRecord) => Create<GradeCellViewModel>(vm => vm.Init(course, studentLessonAggregate, gradingSystem, gradingKey, gradingCriteria, gradingRecord));
    public StudentInCourseAppointmentGradeViewModel CreateStudentInCourseAppointmentGrade(Course course, Appointment appointment, Student student, Attendance attendance, GradingCriteria gradingCriteria, GradingRecord gradingRecord, CourseMembership membership) => Create<StudentInCourseAppointmentGradeViewModel>(vm => vm.Init(course, appointment, student, attendance, gradingCriteria, gradingRecord, membership));
    public StudentInCourseRemarkViewModel CreateStudentInCourseRemark(CourseViewModel course, Student student, Appointment appointment, Attendance attendance) => Create<StudentInCourseRemarkViewModel>(vm => vm.Init(course, student, appointment, attendance));
    public StudentInCourseRemarksViewModel CreateStudentInCourseRemarks(Course course, Student student) => Create<StudentInCourseRemarksViewModel>(vm => vm.Init(course, student));
    public StudentInCourseGradesViewModel CreateStudentInCourseGrades(Course course, Student student) => Create<StudentInCourseGradesViewModel>(vm => vm.Init(course, student));
    public StudentsPerformanceViewModel CreateStudentsPerformance(Course course) => Create<StudentsPerformanceViewModel>(vm => vm.Init(course));
    /// <summary>
    /// isEmpty is true when the course has no final score criterion; StudentInCourseGradesViewModel
    /// works it out that way before calling Init.
    /// </summary>
    public GradingTreeViewModel CreateGradingTreeEdit(Course course, bool isEmpty) => Create<GradingTreeViewModel>(vm => vm.Init(course, isEmpty));
    /// <summary>
    /// This factory always passes null for the last two Init arguments.
    /// </summary>
    public EditGradingCategoryViewModel CreateGradingCategoryEdit(GradingCriteria gradingCriteria, Course course, GradingTreeViewModel tree, GradingCategoryViewModel parent) => Create<EditGradingCategoryViewModel>(vm => vm.Init(gradingCriteria, course, tree, parent, null, null));
    public AddGradeViewModel CreateAddGrade(GradingTreeViewModel tree, GradingCategoryViewModel gradingCategory, Appointment appointment) => Create<AddGradeViewModel>(vm => vm.Init(tree, gradingCategory, appointment));
    /// <summary>
    /// StudentsPerformanceViewModel resolves one of these per grade cell only to read DisplayGrade;
    /// for example, 30 students and 10 grade columns resolve 300 per load.
    /// </summary>
    public GradeViewModel CreateGrade(Course course, Student student, GradingCriteria gradingCriteria) => Create<GradeViewModel>(vm => vm.Init(course, student, gradingCriteria));
    public GradingKeysViewModel CreateGradingKeys(Course course) => Create<GradingKeysViewModel>(vm => vm.Init(course));
    public GradingKeyViewModel CreateGradingKey(Course course, GradingKey gradingKey) => Create<GradingKeyViewModel>(vm => vm.Init(course, gradingKey));
    public GradingKeySelectionViewModel CreateGradingKeySelection(GradingKey? gradingKey) => Create<GradingKeySelectionViewModel>(vm => vm.Init(gradingKey));
    public AddGradingKeyViewModel CreateAddGradingKey(Course course, GradingSystemEnum gradingSystem) => Create<AddGradingKeyViewModel>(vm => vm.Init(course, gradingSystem));
    public EditGradingKeyViewModel CreateEditGradingKey(Course course, GradingKey gradingKey) => Create<EditGradingKeyViewModel>(vm => vm.Init(course, gradingKey));
    public EditReusableRemarksViewModel CreateEditReusableRemarks() => Create<EditReusableRemarksViewModel>();

    // Settings; most of these are singletons in IoC, so each call returns the same instance.
    public AboutSettingsViewModel CreateAboutSettings() => Create<AboutSettingsViewModel>();
    public OptionsSettingsViewModel CreateOptionsSettings() => Create<OptionsSettingsViewModel>();
    public ImportStudentsSettingsViewModel CreateImportStudentsSettings() => Create<ImportStudentsSettingsViewModel>();
    public SyncSettingsViewModel CreateSyncSettings() => Create<SyncSettingsViewModel>();
    public ShellSyncSettingsViewModel CreateShellSyncSettings(SyncSettingsViewModel syncSettings) => Create<ShellSyncSettingsViewModel>();
    /// <summary>
    /// The cloud drive service comes from the caller, not from the container.
    /// </summary>
    public SetupAutoSyncViewModel CreateSetupAutoSync(ICloudDriveService cloudService) => Create<SetupAutoSyncViewModel>(vm => vm.Init(cloudService));
    public NotificationsSettingsViewModel CreateNotificationsSettings() => Create<NotificationsSettingsViewModel>();
    public DebugSettingsViewModel CreateDebugSettings() => Create<DebugSettingsViewModel>();
    public LicensingSettingsViewModel CreateLicensingSettings() => Create<LicensingSettingsViewModel>();
    public ChecklistsSettingsViewModel CreateChecklistsSettings() => Create<ChecklistsSettingsViewModel>();
    public ChecklistViewModel CreateChecklist(Checklist checklist) => Create<ChecklistViewModel>(vm => vm.Init(checklist));
    public AddChecklistViewModel CreateAddChecklist(Course course) => Create<AddChecklistViewModel>(vm => vm.Init(course));
    public ChangePasswordViewModel CreateChangePassword(string currentPasswordHash) => Create<ChangePasswordViewModel>(vm => vm.Init(currentPasswordHash));
    public WebDavLoginViewModel CreateWebDavLogin() => Create<WebDavLoginViewModel>();
}
