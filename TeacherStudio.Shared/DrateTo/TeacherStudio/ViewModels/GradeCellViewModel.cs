using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Grade cell of one student for one grading criterion in a lesson; the record may be null until a
/// grade is given.
/// </summary>
public class GradeCellViewModel : LessonDetailStudentCellViewModel
{
    #region Services

    private readonly IGradeCalculationService _gradeCalculationService;
    private readonly IPlatformService _platformService;
    private readonly IFlyoutService _flyoutService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;

    #endregion

    #region private properties

    private StudentLessonAggregate _studentLessonAggregate;
    private Course _course;
    private GradingSystemEnum _gradingSystem;
    private GradingCriteria _gradingCriteria;
    private GradingRecord _gradingRecord;
    private GradingKey _gradingKey;
    private bool _isGradeDialogActive;

    #endregion

    #region .ctor: init services

    public GradeCellViewModel(IGradeCalculationService gradeCalculationService, IPlatformService platformService, IFlyoutService flyoutService,
        IDataService dataService, IContentDialogService contentDialogService, IRequestScopeFactory requestScopeFactory, ITeacherStudioSettingsService settingsService,
        ICommandService commandService)
    {
        _gradeCalculationService = gradeCalculationService;
        _platformService = platformService;
        _flyoutService = flyoutService;

        _dataService = dataService;
        _contentDialogService = contentDialogService;
        _requestScopeFactory = requestScopeFactory;
        _settingsService = settingsService;
        _commandService = commandService;
    }

    #endregion

    public void Init(Course course, StudentLessonAggregate studentLessonAggregate, GradingSystemEnum gradingSystem, GradingKey gradingKey, GradingCriteria gradingCriteria,
        GradingRecord gradingRecord)
    {
        _studentLessonAggregate = studentLessonAggregate;
        _course = course;
        _gradingSystem = gradingSystem;
        _gradingCriteria = gradingCriteria;
        _gradingRecord = gradingRecord;
        _gradingKey = gradingKey;
    }

    public GradingCriteria GradingCriteria => _gradingCriteria;

    public string DisplayGrade => _gradeCalculationService.GetDirectDisplayGradeOfGradingRecord(_gradingSystem, _gradingCriteria, _gradingKey, _gradingRecord);

    public string GradeRemarks => _gradingRecord?.remark;

    public bool HasGradeRemarks => !string.IsNullOrEmpty(GradeRemarks);

    /// <summary>
    /// The task is not awaited, so any failure in ChangeGrade is not seen by the caller.
    /// </summary>
    protected override void ClickedCommandExecute(object sender) => ChangeGrade(sender);

    private async Task ChangeGrade(object frameworkElement)
    {
        var membership = _dataService.GetCourseMembership(_course, _studentLessonAggregate.Student);
        var studentInCourse = _requestScopeFactory.CreateStudentInCourseAppointmentGrade(_course, _studentLessonAggregate.Appointment, _studentLessonAggregate.Student, _studentLessonAggregate.Attendance, _gradingCriteria, _gradingRecord, membership);
        // The remark is copied into the editor so a change can be found by comparing it after the
        // flyout closes.
        studentInCourse.EditRemark = _gradingRecord?.remark;

        if (_platformService.IsUWP)
        {
            await _flyoutService.ShowFlyoutAsync(frameworkElement, studentInCourse, "ChooseGradeTemplate");

            // A grade made in the flyout creates a record this cell did not have, so it is fetched
            // by criterion and attendance if still null.
            _gradingRecord ??= _dataService.GetGradingRecord(_gradingCriteria, studentInCourse.Attendance);

            // The remark is saved only when a record exists and the text changed; the returned
            // record replaces the cached one.
            if (_gradingRecord != null && _gradingRecord.remark != studentInCourse.EditRemark)
                _gradingRecord = await _commandService.ChangeGradeRemark(_gradingRecord.id, studentInCourse.EditRemark);
        }
        else
        {
            await ShowChooseGradeDialog(studentInCourse);

            // As after the flyout: a grade made in the dialog creates a record this cell did not have.
            _gradingRecord ??= _dataService.GetGradingRecord(_gradingCriteria, membership);
        }

        UpdateUi();
    }

    private async Task ShowChooseGradeDialog(StudentInCourseAppointmentGradeViewModel studentInCourse)
    {
        // A second click while the dialog is open is ignored; the finally block clears the flag
        // even when the dialog throws.
        if (_isGradeDialogActive)
            return;

        _isGradeDialogActive = true;

        try
        {
            // An empty primary-button text leaves only Cancel as a button in the dialog.
            await _contentDialogService.ShowAsync(studentInCourse, _gradingCriteria.title, template: "ChooseGradeTemplate", primaryButtonText: string.Empty, primaryButtonCommand: null, secondaryButtonText: Resources.Cancel);
        }
        finally
        {
            _isGradeDialogActive = false;
        }
    }

    /// <summary>
    /// Grade text and remark are computed on read, so raising these names is enough to refresh the
    /// cell.
    /// </summary>
    internal void UpdateUi()
    {
        OnPropertyChanged(nameof(DisplayGrade));
        OnPropertyChanged(nameof(GradeRemarks));
        OnPropertyChanged(nameof(HasGradeRemarks));
    }
}
