using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// The app's stored settings, each read and written as a property. Enum settings are kept as
/// their int value.
/// </summary>
public partial interface ITeacherStudioSettingsService
{
    // Licence
    bool IsStudentsPlusFeatureActive { get; set; }
    bool IsCoursesPlusFeatureActive { get; set; }
    bool IsLessonsPlusFeatureActive { get; set; }
    bool MachineIsActivated { get; set; }

    /// <summary>
    /// The int value of the LicenseError of the last licence check; 0 is none.
    /// </summary>
    int LastLicenseError { get; set; }
    bool LicenseUnlimitedCoursesActive { get; set; }
    DateTime LastLicenseCheck { get; set; }
    string DroidToken { get; set; }

    // App and database
    /// <summary>
    /// A random id made on first use; passwords kept in settings are encrypted under it.
    /// </summary>
    string Id { get; }
    string CurrentVersion { get; set; }
    string SeenUpdateHistoryVersion { get; set; }
    int DataModelVersion { get; set; }
    bool DatabaseHasBeenDeleted { get; set; }
    bool DemoDataDeleted { get; set; }
    string Language { get; set; }
    string Holiday { get; set; }
    DateTime LastHolidayUpdate { get; set; }
    bool CheckForHolidaysPerformed { get; set; }
    bool ProtectStartup { get; set; }
    string LoginPassword { get; set; }
    string LoginPassword2 { get; set; }
    bool AndroidCameraPermissionInfoShown { get; set; }
    bool AttachDebugLogs { get; set; }
    bool SendDebugLogOfferActive { get; set; }
    bool ShowPreviewFeatures { get; set; }

    // Backup and sync
    string SyncPassword { get; set; }
    bool IsAutomaticDailyBackupActive { get; set; }
    DateTime LastAutomaticBackup { get; set; }
    string AutomaticDailyBackupFolderToken { get; set; }
    string AutomaticDailyBackupFolderName { get; set; }
    string AutomaticDailyBackupFolderPath { get; set; }
    int CloudProvider { get; set; }
    string CloudUserName { get; set; }
    string RefreshToken { get; set; }
    DateTime LastTokenRefreshDateTime { get; set; }
    DateTime LastSyncDate { get; set; }
    DateTime LastLocalDataChange { get; set; }
    bool IsAutoSyncActive { get; set; }
    bool IsAutoSyncSetup { get; set; }
    bool CheckForNewerOnlineBackup { get; set; }
    bool DeleteLocalDataAfterUpload { get; set; }
    string WebDavServerUrl { get; set; }
    string WebDavUsername { get; set; }
    string WebDavPassword { get; set; }

    /// <summary>
    /// Kept only while the app runs, for users who don't save their credentials.
    /// </summary>
    string WebDavInMemoryUsername { get; set; }
    string WebDavInMemoryPassword { get; set; }
    bool DontSaveCredentials { get; set; }
    bool IgnoreWebDavCertificateErrors { get; set; }

    // Sign-in, calendars and OneNote
    int OAuthLoginCause { get; set; }
    string OAuthLoginState { get; set; }
    string OAuthLoginCodeVerifier { get; set; }
    string OneNoteRefreshToken { get; set; }
    bool OneNoteTextPivotItemIsActive { get; set; }
    string CalendarRefreshToken { get; set; }
    int CalendarProvider { get; set; }

    /// <summary>
    /// The chosen calendar ids, joined by ';'.
    /// </summary>
    string Calendars { get; set; }
    string[] GetCalendarIds();

    // Schedule and lessons
    int CalendarMode { get; set; }
    float ScheduleZoomFactor { get; set; }
    int ScheduleWorkStartHour { get; set; }
    int ScheduleWorkEndHour { get; set; }
    bool NavigateToCurrentLesson { get; set; }
    bool OpenLessonsOnMouseClickDirectly { get; set; }
    int LastSelectedLessonDuration { get; set; }
    int LastSelectedLessonDurationMinutes { get; set; }

    // Students, courses and grades
    bool SortByFirstName { get; set; }
    bool SortByIdFirst { get; set; }
    int GenderSortingStrategy { get; set; }
    bool ShowStudentsLastNameFirst { get; set; }
    bool ShowStudentsPictures { get; set; }
    bool FilterForActiveStudents { get; set; }
    bool HideCourses { get; set; }
    int SeatingPlanLayout { get; set; }
    bool SeatingPlanShowNames { get; set; }
    bool ShowAllGrades { get; set; }
    bool ShowGradesTable { get; set; }
    int GradeCalculationBehavior { get; set; }
    bool FavorStudentsWhenRounding { get; set; }
    RoundingBehavior GetRoundingBehavior();

    // Display
    int UiScaling { get; set; }
    int AvatarScaling { get; set; }
    bool UseAndroidPopupAnimations { get; set; }

    // Excel export
    int ExcelVersion { get; set; }
    bool UseCsvExport { get; set; }
    bool ExcelCourseExportIncludeAttendance { get; set; }
    bool ExcelCourseExportIncludeCourseBook { get; set; }
    bool ExcelCourseExportIncludeContactList { get; set; }
    bool ExcelCourseExportIncludeSeparateStudents { get; set; }
    bool ExcelCourseExportIncludeLessonPlan { get; set; }
    bool ExcelCourseExportIncludeGradesOverview { get; set; }
    bool ExcelCourseExportIncludeGradesAndCategoriesOverview { get; set; }
    bool ExcelCourseExportIncludeRealGrades { get; set; }
    bool ExcelExportGradesAndCategoriesUseColor { get; set; }
}
