namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Message names shared by senders and receivers. A message is routed by the string value, so two
/// members with equal values would reach the same receivers.
/// </summary>
public static class MessengerTokens
{
	public const string SelectEmailContact = "SelectEmailContact";
    public const string SelectPhoneContact = "SelectPhoneContact";
    public const string CourseDeleted = "CourseDeleted";
    public const string Reset = "Reset";
    public const string SaveEditAttendanceControl = "SaveEditAttendanceControl";
	public const string CancelEditAttendanceControl = "CancelEditAttendanceControl";
    /// <summary>
    /// Receivers match on the string value, not the member name, so keep this value exactly as it
    /// is or every sender and receiver stops matching.
    /// </summary>
    public const string AttendanceChanged = "AttendaceChanged";
    public const string CloseFlyout = "CloseFlyout";
    public const string ShowFlyout = "ShowFlyout";
    public const string Create = "Create";
    public const string Edit = "Edit";
    public const string Delete = "Delete";
    public const string ChildGradingCategoryAdded = "ChildGradingCategoryAdded";
    public const string ChildGradingCategoryEdited = "ChildGradingCategoryEdited";
    public const string DeleteGradingCategory = "DeleteGradingCategory";
    public const string GradeRemovedFromExam = "GradeRemovedFromExam";
    public const string GradeAddedToExam = "GradeAddedToExam";
    public const string GradeChanged = "GradeChanged";
    public const string DeactivateSelectLessonForGradingMode = "DeactivateSelectLessonForGradingMode";
    public const string AddGradeStarted = "AddGradeStarted";
    public const string AddStudentStarted = "AddStudentStarted";
    public const string AddLessonStarted = "AddLessonStarted";
    public const string AppointmentsLoaded = "AppointmentsLoaded";
    public const string OpenSyncSettings = "OpenSyncSettings";
    public const string EditGradingSystem = "EditGradingSystem";
    public const string OpenBackupSettings = "OpenBackupSettings";
    public const string StartSendBackup = "StartSendBackup";
}

public static class NotificationConstants
{
    public const string Birthday = "birthday";
    public const string Sync = "sync";
}

/// <summary>
/// All is the default value. Inserting or reordering members changes the underlying numbers of
/// every member after the change.
/// </summary>
public enum OptionsType
{
    All,
    Schedule
}

public enum StudentChange
{
    Added,
    Removed,
    Changed
}

/// <summary>
/// Layout modes for the shell.
/// </summary>
public enum ShellMode
{
    Phone,
    Tablet,
    Desktop
}

/// <summary>
/// None is the first member and so the default value of the enum. A remark counts as unchanged
/// unless it is set explicitly.
/// </summary>
public enum RemarkStatusChange
{
    None,
    Added,
    Deleted,
    Modified
}

/// <summary>
/// Unknown is the default value, so a mode that is never set reads as Unknown rather than Name.
/// </summary>
public enum StudentImportMode
{
    Unknown,
    Name,
    Course
}

public enum StudentPerformanceCellType
{
    Name,
    Attendance,
    Grade,
    RemarkStatus
}

/// <summary>
/// Days and Weekdays name two ways of counting a filter's time span.
/// </summary>
public enum TimeFilterCalculationStrategy
{
    Days,
    Weekdays
}

public static class UriConstants
{
    public const string Facebook = "https://www.facebook.com/classplannerapp";
    public const string Store = "http://www.classplanner.example";
    /// <summary>
    /// Ends in "subject=", so the caller appends the subject text directly. Under mailto rules that
    /// text must be percent-encoded, and the address must stay in step with SupportEmail.
    /// </summary>
    public const string SendMail = "mailto:support@classplanner.example?subject=";
    public const string SupportEmail = "support@classplanner.example";
    public const string Website = "http://www.classplanner.example";
    public const string UserVoice = "http://classplanner.uservoice.com/";
}

/// <summary>
/// Navigation keys for the app's views.
/// </summary>
public static class ViewConstants
{
    public const string MainPage = "MainPage";
    public const string EditAddress = "Views.EditAddressView";
    public const string EditEmailContact = "Views.EditEmailContactView";
    public const string EditStudentName = "Views.EditStudentNameView";
    public const string EditBirthday = "Views.EditBirthdayView";
    public const string EditPhoneContact = "Views.EditPhoneContactView";
    public const string EditStudent = "Views.EditStudentView";
    public const string Student = "Views.StudentView";
    public const string Students = "Views.LegacyStudentsView";
    public const string NewStudents = "Views.NewStudentsPage";
    public const string NewLessons = "Views.NewLessonsView";
    public const string NewCourses = "Views.NewCoursesPage";
    public const string Courses = "Views.CoursesView";
    public const string Course = "Views.CourseView";
    public const string CourseDetail = "Views.CourseDetailView";
    public const string EditCourse = "Views.EditCourseView";
    public const string EditCourseTitle = "Views.EditCourseTitleView";
    public const string EditCourseDates = "Views.EditCourseDatesView";
    public const string ChooseStudents = "Views.ChooseStudentsView";
    public const string ImportStudents = "Views.ImportStudentsView";
    public const string OptionsView = "Views.OptionsView";
    public const string Schedule = "Views.ScheduleView";
    public const string Checklists = "Views.ChecklistsView";
    /// <summary>
    /// Alias for MainPage. Because this is a const, changing MainPage changes Home with it.
    /// </summary>
    public const string Home = MainPage;
    public const string Search = "Views.SearchView";
    public const string EditGradingTree = "Views.EditGradingTreeView";
    /// <summary>
    /// Same value as Student, so navigating to either key opens the same view.
    /// </summary>
    public const string StudentInCourse = "Views.StudentView";
    public const string PrintCourse = "Views.PrintCourseView";
    public const string SettingsView = "Views.SettingsView";
    public const string CoursePrintPreview = "Views.CoursePrintPreviewView";
    public const string EditSeatingPlan = "Views.EditSeatingPlanView";
    public const string FacetteList = "Views.FacetteListView";
    public const string LessonView = "Views.LessonView";
    
    /// <summary>
    /// Panel keys carry no "Views." prefix, unlike the view keys above, so the two groups of keys
    /// never share a value.
    /// </summary>
    public const string AgendaFacette = "AgendaFacette";

    public const string AttendancesFacette = "AttendancesFacette";

    public const string GradesFacette = "GradesFacette";

    public const string AttendancesGradesFacette = "AttendancesGradesFacette";
    public const string PreparationsFacette = "PreparationsFacette";
    public const string LessonPlanningFacette = "LessonPlanningFacette";

    public const string CoursesFacette = "CoursesFacette";

    public const string StudentsFacette = "StudentsFacette";

    public const string GradingCategoriesFacette = "GradingCategoriesFacette";

    public const string CoursePlanningFacette = "CoursePlanningFacette";
    public const string StudentGradesFacette = "StudentGradesFacette";
    public const string StudentRemarksFacette = "StudentRemarksFacette";
    public const string StudentContactInfoFacette = "StudentContactInfoFacette";
    public const string AgendaCoursesFacette = "AgendaCoursesFacette";
    public const string PlanningPerformanceFacette = "PlanningPerformanceFacette";
    public const string StudentGradesRemarksFacette = "StudentGradesRemarksFacette";
    public const string SettingsBackupSyncOptionsFacette = "SettingsBackupSyncOptionsFacette";
    public const string SettingsImportStudentsFacette = "SettingsImportStudentsFacette";
    /// <summary>
    /// This value differs from CoursePlanningFacette by one letter, so the two are separate keys,
    /// and a lookup only finds the one it names exactly.
    /// </summary>
    public const string CoursePlaningFacette = "CoursePlaningFacette";
    public const string CoursePerformanceFacette = "CoursePerformanceFacette";
    public const string GradingTreeView = "Views.GradingTreeView";
    public const string StudentContactInfoView = "Views.StudentContactInfoView";
    public const string StudentInCourseGradesView = "Views.StudentInCourseGradesView";
    public const string SyncView = "Views.SyncView";
    /// <summary>
    /// Same value as ImportStudents, so both keys resolve to one view.
    /// </summary>
    public const string ImportStudentsView = "Views.ImportStudentsView";
    public const string LicensingView = "Views.LicensingView";
    public const string CoursesMasterDetailView = "Views.CoursesMasterDetailView";
    public const string HomeView = "Views.HomeView";
}
