using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

// Messenger messages between view models and views; a message without members only says that
// something changed.

public record AddStudentStartedMessage;
/// <summary>
/// Carries ids only, not the attendance or student objects.
/// </summary>
public record AttendanceChangedMessage(int AttendanceId, int StudentId);
public record ChangeCalendarModeMessage(CalendarMode Mode);
public record CloseDialogMessage(object Sender);
public record ContactInfoDeletedMessage;
public record ContinueOneNoteLoginMessage(Uri Uri);
public record CourseAddedMessage;
public record CourseAppointmentsChangedMessage(Course Course);
/// <summary>
/// Sent after a course is saved or students are imported into it.
/// </summary>
public record CourseChangedMessage(Course Course);
public record DeleteContactMessage(Contact Contact);
public record DeleteGradingCategoryMessage(Course Course, GradingCriteria GradingCriteria);
public record DemoDataRemovedMessage;
public record DialogsVisibleMessage(bool DialogsVisible);
public record GradingCriteriaChangedMessage(GradingCriteria GradingCriteria);
public record GradingKeysChangedMessage;
public record MoveToCalendarDateMessage(DateTime Date);
public record PreviewFeaturesChangeMessage;
public record RecalculateGradesMessage;
public record ReloadCourseMasterDetailMessage;
public record ReloadStudentMasterDetailMessage;
public record ReloadTableRowStudentGradesMessage(Student Student);
public record ResetCourseMessage(Course Course);
public record SeatingPlanOptionsChangedMessage;
public record SelectAppointmentMessage(Appointment Appointment);
public record SelectCourseTermMessage(Course Course, Course NewTerm);
public record SelectStudentMessage(Student Student, Course Course);

/// <summary>
/// Force rebuilds the grade table even before its students are loaded.
/// </summary>
public record ShowAllGradesChangedMessage(bool Force);
public record ShowHideCourseMessage(Course Course);
public record SleepMessage;
public record StartBatchGradingMessage(Course Course, GradingCriteria GradingCriteria);
/// <summary>
/// Change tells receivers which kind of edit happened, so one message serves several kinds of
/// student edits.
/// </summary>
public record StudentChangedMessage(Student Student, Course Course, StudentChange Change);
public record StudentDetailSelectedCourseChangedMessage(Course Course);
public record StudentImageChangedMessage(Student Student);
public record StudentNameChangedMessage(Student Student);
public record StudentNameSortingChangedMessage;
public record TermsChangedMessage;
public record ToggleShowGradesTableMessage;
public record UpdateAutoSyncMessage;
/// <summary>
/// The appointment dialogs send it only after their command has finished.
/// </summary>
public record UpdateScheduleMessage;
