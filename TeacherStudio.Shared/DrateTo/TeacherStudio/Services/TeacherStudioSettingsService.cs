using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Each setting is kept in the platform's settings store under its property name. Unset values
/// read as false, 0, an empty string or DateTime.MinValue; the schedule's zoom starts at 1.
/// </summary>
public partial class TeacherStudioSettingsService : ITeacherStudioSettingsService
{
    private readonly ISettingsService _settings;

    public TeacherStudioSettingsService(ISettingsService settings)
    {
        _settings = settings;
    }

    public string Id
    {
        get
        {
            // The id is created on the first read and stored, so every later read returns the same
            // value. A stored empty id is replaced as well.
            var id = _settings.GetValueOrDefault(() => Id, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
                _settings.AddOrUpdateValue(() => Id, id);
            }
            return id;
        }
    }

    // Never written to the store.
    public string WebDavInMemoryUsername { get; set; } = string.Empty;
    /// <summary>
    /// Like the username, it lasts only as long as this instance and starts empty in each new
    /// instance.
    /// </summary>
    public string WebDavInMemoryPassword { get; set; } = string.Empty;

    /// <summary>
    /// Every property reads the store on each get and writes on each set, and this class caches
    /// nothing. The key is the property's name, so renaming a property makes its stored value read
    /// as the default again.
    /// </summary>
    public bool IsStudentsPlusFeatureActive { get => _settings.GetValueOrDefault(() => IsStudentsPlusFeatureActive, false); set => _settings.AddOrUpdateValue(() => IsStudentsPlusFeatureActive, value); }
    public bool IsCoursesPlusFeatureActive { get => _settings.GetValueOrDefault(() => IsCoursesPlusFeatureActive, false); set => _settings.AddOrUpdateValue(() => IsCoursesPlusFeatureActive, value); }
    public bool IsLessonsPlusFeatureActive { get => _settings.GetValueOrDefault(() => IsLessonsPlusFeatureActive, false); set => _settings.AddOrUpdateValue(() => IsLessonsPlusFeatureActive, value); }
    /// <summary>
    /// All flags in this class read as false until set, so each one has to be written explicitly to
    /// turn on.
    /// </summary>
    public bool MachineIsActivated { get => _settings.GetValueOrDefault(() => MachineIsActivated, false); set => _settings.AddOrUpdateValue(() => MachineIsActivated, value); }
    /// <summary>
    /// Reads as 0 when never set, so 0 cannot be told apart from "never stored".
    /// </summary>
    public int LastLicenseError { get => _settings.GetValueOrDefault(() => LastLicenseError, 0); set => _settings.AddOrUpdateValue(() => LastLicenseError, value); }
    public bool LicenseUnlimitedCoursesActive { get => _settings.GetValueOrDefault(() => LicenseUnlimitedCoursesActive, false); set => _settings.AddOrUpdateValue(() => LicenseUnlimitedCoursesActive, value); }
    /// <summary>
    /// DateTime.MinValue stands for never set. Any real date is later, so a check of time elapsed
    /// since this value treats the unset case as very long ago.
    /// </summary>
    public DateTime LastLicenseCheck { get => _settings.GetValueOrDefault(() => LastLicenseCheck, DateTime.MinValue); set => _settings.AddOrUpdateValue(() => LastLicenseCheck, value); }
    public string DroidToken { get => _settings.GetValueOrDefault(() => DroidToken, string.Empty); set => _settings.AddOrUpdateValue(() => DroidToken, value); }
    public string CurrentVersion { get => _settings.GetValueOrDefault(() => CurrentVersion, string.Empty); set => _settings.AddOrUpdateValue(() => CurrentVersion, value); }
    public string SeenUpdateHistoryVersion { get => _settings.GetValueOrDefault(() => SeenUpdateHistoryVersion, string.Empty); set => _settings.AddOrUpdateValue(() => SeenUpdateHistoryVersion, value); }
    /// <summary>
    /// Reads as 0 in a store that never held it.
    /// </summary>
    public int DataModelVersion { get => _settings.GetValueOrDefault(() => DataModelVersion, 0); set => _settings.AddOrUpdateValue(() => DataModelVersion, value); }
    public bool DatabaseHasBeenDeleted { get => _settings.GetValueOrDefault(() => DatabaseHasBeenDeleted, false); set => _settings.AddOrUpdateValue(() => DatabaseHasBeenDeleted, value); }
    public bool DemoDataDeleted { get => _settings.GetValueOrDefault(() => DemoDataDeleted, false); set => _settings.AddOrUpdateValue(() => DemoDataDeleted, value); }
    public string Language { get => _settings.GetValueOrDefault(() => Language, string.Empty); set => _settings.AddOrUpdateValue(() => Language, value); }
    public string Holiday { get => _settings.GetValueOrDefault(() => Holiday, string.Empty); set => _settings.AddOrUpdateValue(() => Holiday, value); }
    /// <summary>
    /// MinValue until the first write, as for the other DateTime settings.
    /// </summary>
    public DateTime LastHolidayUpdate { get => _settings.GetValueOrDefault(() => LastHolidayUpdate, DateTime.MinValue); set => _settings.AddOrUpdateValue(() => LastHolidayUpdate, value); }
    public bool CheckForHolidaysPerformed { get => _settings.GetValueOrDefault(() => CheckForHolidaysPerformed, false); set => _settings.AddOrUpdateValue(() => CheckForHolidaysPerformed, value); }
    public bool ProtectStartup { get => _settings.GetValueOrDefault(() => ProtectStartup, false); set => _settings.AddOrUpdateValue(() => ProtectStartup, value); }
    public string LoginPassword { get => _settings.GetValueOrDefault(() => LoginPassword, string.Empty); set => _settings.AddOrUpdateValue(() => LoginPassword, value); }
    public string LoginPassword2 { get => _settings.GetValueOrDefault(() => LoginPassword2, string.Empty); set => _settings.AddOrUpdateValue(() => LoginPassword2, value); }
    public bool AndroidCameraPermissionInfoShown { get => _settings.GetValueOrDefault(() => AndroidCameraPermissionInfoShown, false); set => _settings.AddOrUpdateValue(() => AndroidCameraPermissionInfoShown, value); }
    public bool AttachDebugLogs { get => _settings.GetValueOrDefault(() => AttachDebugLogs, false); set => _settings.AddOrUpdateValue(() => AttachDebugLogs, value); }
    public bool SendDebugLogOfferActive { get => _settings.GetValueOrDefault(() => SendDebugLogOfferActive, false); set => _settings.AddOrUpdateValue(() => SendDebugLogOfferActive, value); }
    public bool ShowPreviewFeatures { get => _settings.GetValueOrDefault(() => ShowPreviewFeatures, false); set => _settings.AddOrUpdateValue(() => ShowPreviewFeatures, value); }
    public string SyncPassword { get => _settings.GetValueOrDefault(() => SyncPassword, string.Empty); set => _settings.AddOrUpdateValue(() => SyncPassword, value); }
    public bool IsAutomaticDailyBackupActive { get => _settings.GetValueOrDefault(() => IsAutomaticDailyBackupActive, false); set => _settings.AddOrUpdateValue(() => IsAutomaticDailyBackupActive, value); }
    /// <summary>
    /// MinValue until the first backup is recorded.
    /// </summary>
    public DateTime LastAutomaticBackup { get => _settings.GetValueOrDefault(() => LastAutomaticBackup, DateTime.MinValue); set => _settings.AddOrUpdateValue(() => LastAutomaticBackup, value); }
    public string AutomaticDailyBackupFolderToken { get => _settings.GetValueOrDefault(() => AutomaticDailyBackupFolderToken, string.Empty); set => _settings.AddOrUpdateValue(() => AutomaticDailyBackupFolderToken, value); }
    public string AutomaticDailyBackupFolderName { get => _settings.GetValueOrDefault(() => AutomaticDailyBackupFolderName, string.Empty); set => _settings.AddOrUpdateValue(() => AutomaticDailyBackupFolderName, value); }
    public string AutomaticDailyBackupFolderPath { get => _settings.GetValueOrDefault(() => AutomaticDailyBackupFolderPath, string.Empty); set => _settings.AddOrUpdateValue(() => AutomaticDailyBackupFolderPath, value); }
    /// <summary>
    /// Kept as a plain int, so 0 is returned both for an unset value and for a stored 0.
    /// </summary>
    public int CloudProvider { get => _settings.GetValueOrDefault(() => CloudProvider, 0); set => _settings.AddOrUpdateValue(() => CloudProvider, value); }
    public string CloudUserName { get => _settings.GetValueOrDefault(() => CloudUserName, string.Empty); set => _settings.AddOrUpdateValue(() => CloudUserName, value); }
    public string RefreshToken { get => _settings.GetValueOrDefault(() => RefreshToken, string.Empty); set => _settings.AddOrUpdateValue(() => RefreshToken, value); }
    public DateTime LastTokenRefreshDateTime { get => _settings.GetValueOrDefault(() => LastTokenRefreshDateTime, DateTime.MinValue); set => _settings.AddOrUpdateValue(() => LastTokenRefreshDateTime, value); }
    /// <summary>
    /// LastSyncDate and LastLocalDataChange are independent keys, and both read as MinValue until
    /// written.
    /// </summary>
    public DateTime LastSyncDate { get => _settings.GetValueOrDefault(() => LastSyncDate, DateTime.MinValue); set => _settings.AddOrUpdateValue(() => LastSyncDate, value); }
    public DateTime LastLocalDataChange { get => _settings.GetValueOrDefault(() => LastLocalDataChange, DateTime.MinValue); set => _settings.AddOrUpdateValue(() => LastLocalDataChange, value); }
    public bool IsAutoSyncActive { get => _settings.GetValueOrDefault(() => IsAutoSyncActive, false); set => _settings.AddOrUpdateValue(() => IsAutoSyncActive, value); }
    public bool IsAutoSyncSetup { get => _settings.GetValueOrDefault(() => IsAutoSyncSetup, false); set => _settings.AddOrUpdateValue(() => IsAutoSyncSetup, value); }
    public bool CheckForNewerOnlineBackup { get => _settings.GetValueOrDefault(() => CheckForNewerOnlineBackup, false); set => _settings.AddOrUpdateValue(() => CheckForNewerOnlineBackup, value); }
    public bool DeleteLocalDataAfterUpload { get => _settings.GetValueOrDefault(() => DeleteLocalDataAfterUpload, false); set => _settings.AddOrUpdateValue(() => DeleteLocalDataAfterUpload, value); }
    public string WebDavServerUrl { get => _settings.GetValueOrDefault(() => WebDavServerUrl, string.Empty); set => _settings.AddOrUpdateValue(() => WebDavServerUrl, value); }
    public string WebDavUsername { get => _settings.GetValueOrDefault(() => WebDavUsername, string.Empty); set => _settings.AddOrUpdateValue(() => WebDavUsername, value); }
    /// <summary>
    /// Setting this writes to the store whatever DontSaveCredentials holds. The in-memory pair
    /// above is the only place here that never reaches the store.
    /// </summary>
    public string WebDavPassword { get => _settings.GetValueOrDefault(() => WebDavPassword, string.Empty); set => _settings.AddOrUpdateValue(() => WebDavPassword, value); }
    public bool DontSaveCredentials { get => _settings.GetValueOrDefault(() => DontSaveCredentials, false); set => _settings.AddOrUpdateValue(() => DontSaveCredentials, value); }
    public bool IgnoreWebDavCertificateErrors { get => _settings.GetValueOrDefault(() => IgnoreWebDavCertificateErrors, false); set => _settings.AddOrUpdateValue(() => IgnoreWebDavCertificateErrors, value); }
    /// <summary>
    /// Unset reads as 0, the same as every other int setting here.
    /// </summary>
    public int OAuthLoginCause { get => _settings.GetValueOrDefault(() => OAuthLoginCause, 0); set => _settings.AddOrUpdateValue(() => OAuthLoginCause, value); }
    public string OAuthLoginState { get => _settings.GetValueOrDefault(() => OAuthLoginState, string.Empty); set => _settings.AddOrUpdateValue(() => OAuthLoginState, value); }
    public string OAuthLoginCodeVerifier { get => _settings.GetValueOrDefault(() => OAuthLoginCodeVerifier, string.Empty); set => _settings.AddOrUpdateValue(() => OAuthLoginCodeVerifier, value); }
    public string OneNoteRefreshToken { get => _settings.GetValueOrDefault(() => OneNoteRefreshToken, string.Empty); set => _settings.AddOrUpdateValue(() => OneNoteRefreshToken, value); }
    public bool OneNoteTextPivotItemIsActive { get => _settings.GetValueOrDefault(() => OneNoteTextPivotItemIsActive, false); set => _settings.AddOrUpdateValue(() => OneNoteTextPivotItemIsActive, value); }
    public string CalendarRefreshToken { get => _settings.GetValueOrDefault(() => CalendarRefreshToken, string.Empty); set => _settings.AddOrUpdateValue(() => CalendarRefreshToken, value); }
    public int CalendarProvider { get => _settings.GetValueOrDefault(() => CalendarProvider, 0); set => _settings.AddOrUpdateValue(() => CalendarProvider, value); }
    /// <summary>
    /// Holds calendar ids separated by ';' and is read by GetCalendarIds.
    /// </summary>
    public string Calendars { get => _settings.GetValueOrDefault(() => Calendars, string.Empty); set => _settings.AddOrUpdateValue(() => Calendars, value); }
    public int CalendarMode { get => _settings.GetValueOrDefault(() => CalendarMode, 0); set => _settings.AddOrUpdateValue(() => CalendarMode, value); }
    /// <summary>
    /// The only setting with a non-zero default: an unset zoom reads as 1, not 0.
    /// </summary>
    public float ScheduleZoomFactor { get => _settings.GetValueOrDefault(() => ScheduleZoomFactor, 1f); set => _settings.AddOrUpdateValue(() => ScheduleZoomFactor, value); }
    /// <summary>
    /// Start and end hour both read as 0 when unset, so they are equal until one is written.
    /// </summary>
    public int ScheduleWorkStartHour { get => _settings.GetValueOrDefault(() => ScheduleWorkStartHour, 0); set => _settings.AddOrUpdateValue(() => ScheduleWorkStartHour, value); }
    public int ScheduleWorkEndHour { get => _settings.GetValueOrDefault(() => ScheduleWorkEndHour, 0); set => _settings.AddOrUpdateValue(() => ScheduleWorkEndHour, value); }
    public bool NavigateToCurrentLesson { get => _settings.GetValueOrDefault(() => NavigateToCurrentLesson, false); set => _settings.AddOrUpdateValue(() => NavigateToCurrentLesson, value); }
    public bool OpenLessonsOnMouseClickDirectly { get => _settings.GetValueOrDefault(() => OpenLessonsOnMouseClickDirectly, false); set => _settings.AddOrUpdateValue(() => OpenLessonsOnMouseClickDirectly, value); }
    /// <summary>
    /// The duration and its minutes are separate keys. Writing one leaves the other unchanged.
    /// </summary>
    public int LastSelectedLessonDuration { get => _settings.GetValueOrDefault(() => LastSelectedLessonDuration, 0); set => _settings.AddOrUpdateValue(() => LastSelectedLessonDuration, value); }
    public int LastSelectedLessonDurationMinutes { get => _settings.GetValueOrDefault(() => LastSelectedLessonDurationMinutes, 0); set => _settings.AddOrUpdateValue(() => LastSelectedLessonDurationMinutes, value); }
    public bool SortByFirstName { get => _settings.GetValueOrDefault(() => SortByFirstName, false); set => _settings.AddOrUpdateValue(() => SortByFirstName, value); }
    public bool SortByIdFirst { get => _settings.GetValueOrDefault(() => SortByIdFirst, false); set => _settings.AddOrUpdateValue(() => SortByIdFirst, value); }
    public int GenderSortingStrategy { get => _settings.GetValueOrDefault(() => GenderSortingStrategy, 0); set => _settings.AddOrUpdateValue(() => GenderSortingStrategy, value); }
    public bool ShowStudentsLastNameFirst { get => _settings.GetValueOrDefault(() => ShowStudentsLastNameFirst, false); set => _settings.AddOrUpdateValue(() => ShowStudentsLastNameFirst, value); }
    public bool ShowStudentsPictures { get => _settings.GetValueOrDefault(() => ShowStudentsPictures, false); set => _settings.AddOrUpdateValue(() => ShowStudentsPictures, value); }
    public bool FilterForActiveStudents { get => _settings.GetValueOrDefault(() => FilterForActiveStudents, false); set => _settings.AddOrUpdateValue(() => FilterForActiveStudents, value); }
    public bool HideCourses { get => _settings.GetValueOrDefault(() => HideCourses, false); set => _settings.AddOrUpdateValue(() => HideCourses, value); }
    public int SeatingPlanLayout { get => _settings.GetValueOrDefault(() => SeatingPlanLayout, 0); set => _settings.AddOrUpdateValue(() => SeatingPlanLayout, value); }
    public bool SeatingPlanShowNames { get => _settings.GetValueOrDefault(() => SeatingPlanShowNames, false); set => _settings.AddOrUpdateValue(() => SeatingPlanShowNames, value); }
    public bool ShowAllGrades { get => _settings.GetValueOrDefault(() => ShowAllGrades, false); set => _settings.AddOrUpdateValue(() => ShowAllGrades, value); }
    public bool ShowGradesTable { get => _settings.GetValueOrDefault(() => ShowGradesTable, false); set => _settings.AddOrUpdateValue(() => ShowGradesTable, value); }
    public int GradeCalculationBehavior { get => _settings.GetValueOrDefault(() => GradeCalculationBehavior, 0); set => _settings.AddOrUpdateValue(() => GradeCalculationBehavior, value); }
    public bool FavorStudentsWhenRounding { get => _settings.GetValueOrDefault(() => FavorStudentsWhenRounding, false); set => _settings.AddOrUpdateValue(() => FavorStudentsWhenRounding, value); }
    public int UiScaling { get => _settings.GetValueOrDefault(() => UiScaling, 0); set => _settings.AddOrUpdateValue(() => UiScaling, value); }
    public int AvatarScaling { get => _settings.GetValueOrDefault(() => AvatarScaling, 0); set => _settings.AddOrUpdateValue(() => AvatarScaling, value); }
    public bool UseAndroidPopupAnimations { get => _settings.GetValueOrDefault(() => UseAndroidPopupAnimations, false); set => _settings.AddOrUpdateValue(() => UseAndroidPopupAnimations, value); }
    /// <summary>
    /// Stored as an int, not as the ExcelVersion enum, so any int can be written and read back.
    /// </summary>
    public int ExcelVersion { get => _settings.GetValueOrDefault(() => ExcelVersion, 0); set => _settings.AddOrUpdateValue(() => ExcelVersion, value); }
    public bool UseCsvExport { get => _settings.GetValueOrDefault(() => UseCsvExport, false); set => _settings.AddOrUpdateValue(() => UseCsvExport, value); }
    public bool ExcelCourseExportIncludeAttendance { get => _settings.GetValueOrDefault(() => ExcelCourseExportIncludeAttendance, false); set => _settings.AddOrUpdateValue(() => ExcelCourseExportIncludeAttendance, value); }
    public bool ExcelCourseExportIncludeCourseBook { get => _settings.GetValueOrDefault(() => ExcelCourseExportIncludeCourseBook, false); set => _settings.AddOrUpdateValue(() => ExcelCourseExportIncludeCourseBook, value); }
    public bool ExcelCourseExportIncludeContactList { get => _settings.GetValueOrDefault(() => ExcelCourseExportIncludeContactList, false); set => _settings.AddOrUpdateValue(() => ExcelCourseExportIncludeContactList, value); }
    public bool ExcelCourseExportIncludeSeparateStudents { get => _settings.GetValueOrDefault(() => ExcelCourseExportIncludeSeparateStudents, false); set => _settings.AddOrUpdateValue(() => ExcelCourseExportIncludeSeparateStudents, value); }
    public bool ExcelCourseExportIncludeLessonPlan { get => _settings.GetValueOrDefault(() => ExcelCourseExportIncludeLessonPlan, false); set => _settings.AddOrUpdateValue(() => ExcelCourseExportIncludeLessonPlan, value); }
    public bool ExcelCourseExportIncludeGradesOverview { get => _settings.GetValueOrDefault(() => ExcelCourseExportIncludeGradesOverview, false); set => _settings.AddOrUpdateValue(() => ExcelCourseExportIncludeGradesOverview, value); }
    public bool ExcelCourseExportIncludeGradesAndCategoriesOverview { get => _settings.GetValueOrDefault(() => ExcelCourseExportIncludeGradesAndCategoriesOverview, false); set => _settings.AddOrUpdateValue(() => ExcelCourseExportIncludeGradesAndCategoriesOverview, value); }
    public bool ExcelCourseExportIncludeRealGrades { get => _settings.GetValueOrDefault(() => ExcelCourseExportIncludeRealGrades, false); set => _settings.AddOrUpdateValue(() => ExcelCourseExportIncludeRealGrades, value); }
    public bool ExcelExportGradesAndCategoriesUseColor { get => _settings.GetValueOrDefault(() => ExcelExportGradesAndCategoriesUseColor, false); set => _settings.AddOrUpdateValue(() => ExcelExportGradesAndCategoriesUseColor, value); }

    /// <summary>
    /// Empty parts are dropped: "a;;b;" gives ["a", "b"], and an empty string gives an empty array.
    /// </summary>
    public string[] GetCalendarIds() => Calendars?.Split(';', StringSplitOptions.RemoveEmptyEntries);

    /// <summary>
    /// Only Real and RealPreferBetterGrade can come from here, chosen by FavorStudentsWhenRounding.
    /// </summary>
    public RoundingBehavior GetRoundingBehavior() =>
        FavorStudentsWhenRounding ? RoundingBehavior.RealPreferBetterGrade : RoundingBehavior.Real;
}
