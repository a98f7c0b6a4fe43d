using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student as member of one course: course remark, attendance sums, lesson remarks and grades.
/// The sums are read by LoadAttendances.
/// </summary>
public class StudentInCourseViewModel : StudentViewModel
{
    private Course _course;
    private CourseMembership _courseMembership;
    private List<Attendance> _attendances = new();
    private StudentInCourseRemarksViewModel? _remarks;

    public StudentInCourseViewModel(IDataService dataService, ITeacherStudioSettingsService settingsService, IRequestScopeFactory requestScopeFactory)
        : base(dataService, settingsService, requestScopeFactory)
    {
    }

    public void Init(Student student, Course course)
    {
        Init(student);
        _course = course;
        _courseMembership = DataService.GetCourseMembership(course, student);
    }

    public Course Course => _course;

    public override bool HasCourse => true;

    /// <summary>
    /// The remark on the student's membership in this course; a change is written at once.
    /// </summary>
    public string CourseRemark
    {
        get => _courseMembership.remark;
        set
        {
            if (_courseMembership.remark == value) return;
            _courseMembership.remark = value;
            DataService.UpdateObject(_courseMembership);
            OnPropertyChanged();
        }
    }

    public int MissingNoExcuseCount { get; private set; }
    public int MissingWithExcuseCount { get; private set; }
    public int LateCount { get; private set; }
    public int LateExcusedCount { get; private set; }
    public int NoHomeworkCount { get; private set; }
    public int NoMaterialCount { get; private set; }

    public string CourseStudentMissingNoExcuseCountPercent => CountPercent(MissingNoExcuseCount);
    public string CourseStudentMissingWithExcuseCountPercent => CountPercent(MissingWithExcuseCount);
    public string CourseStudentLateCountPercent => CountPercent(LateCount);
    public string LateExcusedCountPercent => CountPercent(LateExcusedCount);
    public string NoHomeworkCountPercent => CountPercent(NoHomeworkCount);
    public string NoMaterialCountPercent => CountPercent(NoMaterialCount);

    public bool CourseStudentHasRemarks => _attendances.Any(attendance => !string.IsNullOrEmpty(attendance.remark));

    /// <summary>
    /// Each remark status with how often the student got it in this course.
    /// </summary>
    public List<RemarkStatusSumViewModel>? RemarkStatuus { get; private set; }

    public StudentInCourseRemarksViewModel Remarks => _remarks ??= RequestScopeFactory.CreateStudentInCourseRemarks(_course, Student);

    /// <summary>
    /// Not cached, so each read shows the current grades.
    /// </summary>
    public StudentInCourseGradesViewModel EditGradingTree => RequestScopeFactory.CreateStudentInCourseGrades(_course, Student);

    public Task LoadAttendances()
    {
        _attendances = DataService.GetAttendances(_course, Student, false);
        MissingNoExcuseCount = DataService.GetMissingNoExcuseCount(_attendances);
        MissingWithExcuseCount = DataService.GetMissingWithExcuseCount(_attendances);
        LateCount = DataService.GetLateCount(_attendances);
        LateExcusedCount = DataService.GetLateExcusedCount(_attendances);
        NoHomeworkCount = DataService.GetNoHomeworkCount(_attendances);
        NoMaterialCount = DataService.GetNoMaterialCount(_attendances);
        RemarkStatuus = DataService.GetRemarkStatuus()
            .Select(remarkStatus => new RemarkStatusSumViewModel(remarkStatus, CountPercent(DataService.GetAttendanceRemarksSum(Student, _courseMembership, remarkStatus))))
            .ToList();
        // Every sum and percentage above changed at once.
        OnPropertyChanged(string.Empty);
        return Task.CompletedTask;
    }

    /// <summary>
    /// "3 (25%)", the share of the student's lessons in this course; "0" without lessons.
    /// </summary>
    private string CountPercent(int count) =>
        _attendances.Count == 0 ? count.ToString() : $"{count} ({Math.Round(100.0 * count / _attendances.Count)}{Resources.Percent})";
}
