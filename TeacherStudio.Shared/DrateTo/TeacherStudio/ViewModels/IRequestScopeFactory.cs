using System.Collections.ObjectModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Creates the view models that need entities: each one comes from the container and gets its
/// entities through its Init.
/// </summary>
public interface IRequestScopeFactory
{
    // Schedule and lessons
    AppointmentViewModel CreateAppointment(Appointment appointment);
    /// <summary>
    /// The overloads take more context step by step; the longest also takes the isCloudAppointment
    /// flag.
    /// </summary>
    AppointmentViewModel CreateAppointment(Course course, Appointment appointment);
    AppointmentViewModel CreateAppointment(Course course, Appointment appointment, AppointmentRule appointmentRule);
    /// <summary>
    /// Course and rule may be null here, unlike in the shorter overloads.
    /// </summary>
    AppointmentViewModel CreateAppointment(Course? course, Appointment appointment, AppointmentRule? appointmentRule, bool isCloudAppointment);
    DayViewModel CreateDay(DateTime date);
    ChangeLessonPlanQuickViewModel CreateChangeLessonPlanQuick(Appointment appointment);
    /// <summary>
    /// Each edit comes in three forms: one appointment, the whole rule, or the rule's appointments
    /// from firstDay on.
    /// </summary>
    EditAppointmentTitleNotesViewModel CreateEditAppointmentTitleNotes(Appointment appointment);
    EditAppointmentRuleTitleNotesViewModel CreateEditAppointmentRuleTitleNotes(AppointmentRule appointmentRule);
    /// <summary>
    /// firstDay is handed to Init unchanged; the dialog edits the series from that day on.
    /// </summary>
    EditAppointmentsTitleNotesViewModel CreateEditAppointmentsTitleNotes(AppointmentRule appointmentRule, DateTime firstDay);
    ChangeAppointmentLocationViewModel CreateChangeAppointmentLocation(Appointment appointment);
    ChangeAppointmentRuleLocationViewModel CreateChangeAppointmentRuleLocation(AppointmentRule appointmentRule);
    ChangeAppointmentsLocationViewModel CreateChangeAppointmentsLocation(AppointmentRule appointmentRule, DateTime firstDay);
    ChangeAppointmentDayViewModel CreateChangeAppointmentDay(Appointment appointment);
    ChangeAppointmentRuleDayViewModel CreateChangeAppointmentRuleDay(AppointmentRule appointmentRule);
    ChangeAppointmentsDayViewModel CreateChangeAppointmentsDay(AppointmentRule appointmentRule, DateTime firstDay);
    ChangeAppointmentTimeViewModel CreateChangeAppointmentTime(Appointment appointment);
    ChangeAppointmentRuleTimeViewModel CreateChangeAppointmentRuleTime(AppointmentRule appointmentRule);
    ChangeAppointmentsTimeViewModel CreateChangeAppointmentsTime(AppointmentRule appointmentRule, DateTime firstDay);
    /// <summary>
    /// Delete uses the same three forms as the edits above.
    /// </summary>
    DeleteAppointmentViewModel CreateDeleteAppointment(Appointment appointment);
    DeleteAppointmentRuleViewModel CreateDeleteAppointmentRule(AppointmentRule appointmentRule);
    DeleteAppointmentsViewModel CreateDeleteAppointments(AppointmentRule appointmentRule, DateTime firstDay);
    AddAppointmentViewModel CreateAddAppointment(DateTime date);
    /// <summary>
    /// initialCourse may be null.
    /// </summary>
    AddLessonViewModel CreateAddLesson(Course? initialCourse, DateTime date);
    AcceptCancelDaysViewModel CreateAcceptCancelDays(DateTime date, bool cancel);
    /// <summary>
    /// A null holiday is accepted.
    /// </summary>
    HolidayViewModel CreateHoliday(Holiday? holiday);
    ChooseCalendarsViewModel CreateChooseCalendars(CloudProvider cloudProvider);
    CourseAppointmentAttendancesViewModel CreateCourseAppointmentAttendances(Course course, Appointment appointment);
    CourseAppointmentGradingViewModel CreateCourseAppointmentGrading(Course course, Appointment appointment);
    CourseAppointmentLessonPlanningViewModel CreateCourseAppointmentLessonPlanning(Course course, Appointment appointment);
    CourseAppointmentPreparationsViewModel CreateCourseAppointmentPreparations(Course course, Appointment appointment);
    AddPreparationListViewModel CreateAddPreparationList(Course course, Appointment appointment);
    TodoListViewModel CreateTodoList(Checklist todoList, Course course);
    OneNoteFileTagViewModel CreateOneNoteFileTag(OneNoteFileTag fileTag);
    SelectOneNotePageViewModel CreateSelectOneNotePage(CourseAppointmentLessonPlanningViewModel lessonPlanning, Appointment appointment);

    // Courses
    CourseViewModel CreateCourse(Course course);
    /// <summary>
    /// Overload for callers that only hold the course number.
    /// </summary>
    CourseViewModel CreateCourse(int courseId);
    ObservableCollection<CourseViewModel> CreateCourses(bool includeBlockerCourse, bool includeInactiveCourses);
    DummySelectionItemViewModel CreateDummySelectionItem(string displayTitle);
    CourseItemViewModel CreateCourseItem(Course course);
    CourseDetailViewModel CreateCourseDetail(IMasterDetail masterDetail, Course course);
    CourseDetailHeaderViewModel CreateCourseDetailHeader(Course course);
    CourseDetailTermViewModel CreateCourseDetailTerm(Course course, bool isRunningCourse, bool hasMultipleTerms);
    CourseDetailGradingTreeViewModel CreateCourseDetailGradingTree(CourseGradingTreeAggregate courseGradingTree);
    CourseSortingViewModel CreateCourseSorting(IMasterDetail masterDetail);
    ItemFilterViewModel CreateItemFilter(string displayName);
    ItemFilterCourseViewModel CreateItemFilterCourse(Course course);
    AddCourseViewModel CreateAddCourse();
    /// <summary>
    /// The name order differs here: CreateCourseEdit returns EditCourseViewModel.
    /// </summary>
    EditCourseViewModel CreateCourseEdit(Course course);
    ContinueCourseViewModel CreateContinueCourse(Course course);
    DeleteTermViewModel CreateDeleteTerm(Course course);
    ChooseTermViewModel CreateChooseTerm(Course course);
    ExportCourseToExcelViewModel CreateExportToExcel(CourseViewModelBase course);
    CourseSelectionViewModel CreateCourseSelection(IList<Course> courses);
    CourseTermViewModel CreateCourseTerm(Course course);

    // Students and contacts
    StudentViewModel CreateStudent(Student student);
    StudentInCourseViewModel CreateStudentInCourse(Student student, Course course);
    StudentItemViewModel CreateStudentItem(StudentCourseAggregate studentCourse);
    StudentDetailViewModel CreateStudentDetail(IMasterDetail masterDetail, StudentCourseAggregate studentCourse);
    StudentDetailHeaderViewModel CreateStudentDetailHeader(StudentCourseAggregate studentCourse);
    StudentSortingViewModel CreateStudentSorting(IMasterDetail masterDetail);
    StudentAvatarViewModel CreateStudentAvatar(Student student);
    /// <summary>
    /// The returned dialog does not save by itself; the caller awaits SaveChanges after the primary
    /// button.
    /// </summary>
    EditStudentNameViewModel CreateEditStudentName(Student student);
    /// <summary>
    /// course defaults to null, so callers may leave it out.
    /// </summary>
    AddStudentToCourseViewModel CreateAddStudentToCourse(Course? course = null);
    StudentsPickerViewModel CreateStudentsPicker();
    /// <summary>
    /// Returns the base type; CreateEmail and CreatePhone give the concrete variants.
    /// </summary>
    ContactBaseViewModel CreateContact(Contact contact, bool isNew);
    /// <summary>
    /// Selecting the returned contact sends it under the token "SelectEmailContact".
    /// </summary>
    EmailContactViewModel CreateEmail(Contact contact, bool isNew);
    PhoneContactViewModel CreatePhone(Contact contact, bool isNew);
    ContactPresetsViewModel CreateContactPresets();

    // Grading, attendance and remarks
    AddGradeDialogViewModel CreateAddGradeDialog(Course course, Appointment? appointment = null);
    AddGradeAtDateDialogViewModel CreateAddGradeAtDateDialog(Course course, GradingCriteria gradingCriteria);
    AddAttendanceDialogViewModel CreateAddAttendanceDialog(Course course);
    EditAttendanceViewModel CreateNewAttendanceEdit(Course course, Student student, Appointment appointment, Attendance attendance, CourseMembership membership);
    AttendanceStatusCellViewModel CreateAttendanceStatusCell(Course course, Student student, Appointment appointment, Attendance attendance);
    LessonDetailSeatingPlanViewModel CreateLessonDetailSeatingPlan(Course course, List<LessonDetailStudentRowViewModel> students);
    GradeCellViewModel CreateGradeCell(Course course, StudentLessonAggregate studentLessonAggregate, GradingSystemEnum gradingSystem, GradingKey gradingKey, GradingCriteria gradingCriteria, GradingRecord gradingRecord);
    StudentInCourseAppointmentGradeViewModel CreateStudentInCourseAppointmentGrade(Course course, Appointment appointment, Student student, Attendance attendance, GradingCriteria gradingCriteria, GradingRecord gradingRecord, CourseMembership membership);
    StudentInCourseRemarkViewModel CreateStudentInCourseRemark(CourseViewModel course, Student student, Appointment appointment, Attendance attendance);
    StudentInCourseRemarksViewModel CreateStudentInCourseRemarks(Course course, Student student);
    StudentInCourseGradesViewModel CreateStudentInCourseGrades(Course course, Student student);
    StudentsPerformanceViewModel CreateStudentsPerformance(Course course);
    GradingTreeViewModel CreateGradingTreeEdit(Course course, bool isEmpty);
    EditGradingCategoryViewModel CreateGradingCategoryEdit(GradingCriteria gradingCriteria, Course course, GradingTreeViewModel tree, GradingCategoryViewModel parent);
    AddGradeViewModel CreateAddGrade(GradingTreeViewModel tree, GradingCategoryViewModel gradingCategory, Appointment appointment);
    /// <summary>
    /// GradeViewModel reads grades on each access, so one created here always shows current values.
    /// </summary>
    GradeViewModel CreateGrade(Course course, Student student, GradingCriteria gradingCriteria);
    GradingKeysViewModel CreateGradingKeys(Course course);
    GradingKeyViewModel CreateGradingKey(Course course, GradingKey gradingKey);
    /// <summary>
    /// A null key is accepted.
    /// </summary>
    GradingKeySelectionViewModel CreateGradingKeySelection(GradingKey? gradingKey);
    AddGradingKeyViewModel CreateAddGradingKey(Course course, GradingSystemEnum gradingSystem);
    EditGradingKeyViewModel CreateEditGradingKey(Course course, GradingKey gradingKey);
    EditReusableRemarksViewModel CreateEditReusableRemarks();

    // Settings
    AboutSettingsViewModel CreateAboutSettings();
    OptionsSettingsViewModel CreateOptionsSettings();
    ImportStudentsSettingsViewModel CreateImportStudentsSettings();
    SyncSettingsViewModel CreateSyncSettings();
    /// <summary>
    /// Takes an existing SyncSettingsViewModel instead of creating one of its own.
    /// </summary>
    ShellSyncSettingsViewModel CreateShellSyncSettings(SyncSettingsViewModel syncSettings);
    SetupAutoSyncViewModel CreateSetupAutoSync(ICloudDriveService cloudService);
    NotificationsSettingsViewModel CreateNotificationsSettings();
    /// <summary>
    /// The returned view model has no members of its own.
    /// </summary>
    DebugSettingsViewModel CreateDebugSettings();
    /// <summary>
    /// Creating it starts a licence check at once, without awaiting it.
    /// </summary>
    LicensingSettingsViewModel CreateLicensingSettings();
    ChecklistsSettingsViewModel CreateChecklistsSettings();
    ChecklistViewModel CreateChecklist(Checklist checklist);
    AddChecklistViewModel CreateAddChecklist(Course course);
    /// <summary>
    /// Expects the current password as a hash, not as plain text.
    /// </summary>
    ChangePasswordViewModel CreateChangePassword(string currentPasswordHash);
    WebDavLoginViewModel CreateWebDavLogin();
}
