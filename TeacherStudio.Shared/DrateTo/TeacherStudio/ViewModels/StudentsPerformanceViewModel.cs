using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The course performance table: one row per student with attendance counts, grades and remark
/// status counts, and batch grading of a criterion.
/// </summary>
public class StudentsPerformanceViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly ICommandService _commandService;
    private readonly IContentDialogService _contentDialogService;

    private Course _course;
    private List<StudentPerformanceHeaderViewModel> _headerItems;
    private ObservableCollection<StudentPerformanceViewModel> _sortedStudents;

    public StudentsPerformanceViewModel(IDataService dataService, ITeacherStudioSettingsService settingsService, IRequestScopeFactory requestScopeFactory,
        ICommandService commandService, IContentDialogService contentDialogService)
    {
        _dataService = dataService;
        _settingsService = settingsService;
        _requestScopeFactory = requestScopeFactory;
        _commandService = commandService;
        _contentDialogService = contentDialogService;
    }

    /// <summary>
    /// Only stores the course; nothing is loaded until LoadStudents runs.
    /// </summary>
    public void Init(Course course)
    {
        _course = course;
    }

    /// <summary>
    /// Six attendance counts first, then the criteria shown in the overview (depth first), then the
    /// remark statuses.
    /// </summary>
    public List<StudentPerformanceHeaderViewModel> HeaderItems
    {
        get => _headerItems;
        private set => SetProperty(ref _headerItems, value);
    }

    public ObservableCollection<StudentPerformanceViewModel> SortedStudents
    {
        get => _sortedStudents;
        private set => SetProperty(ref _sortedStudents, value);
    }

    public void LoadHeaderCells()
    {
        // These six come first and in this order. LoadCells skips exactly six and SetCounts fills
        // them, so adding one here shifts every grade and remark cell.
        var headerItems = new List<StudentPerformanceHeaderViewModel>
        {
            AttendanceHeader(Resources.RemarksMissingNoExcuse, AttendanceStatusEnum.Missing),
            AttendanceHeader(Resources.RemarksExcused, AttendanceStatusEnum.Excused),
            AttendanceHeader(Resources.RemarksLate, AttendanceStatusEnum.Late),
            AttendanceHeader(Resources.RemarksExcusedLate, AttendanceStatusEnum.ExcusedLate),
            new StudentPerformanceHeaderViewModel { Type = StudentPerformanceCellType.Attendance, Title = Resources.RemarksNoHomework },
            new StudentPerformanceHeaderViewModel { Type = StudentPerformanceCellType.Attendance, Title = Resources.RemarksNoMaterial },
        };

        var finalScore = _dataService.GetFinalScoreCriteria(_course);
        // Without a final score criterion the table shows no grade columns, only attendance counts
        // and remark statuses.
        if (finalScore != null)
        {
            AddGradeHeaders(headerItems, finalScore);
        }

        headerItems.AddRange(_dataService.GetRemarkStatuus().Select(remarkStatus =>
            new StudentPerformanceHeaderViewModel { Type = StudentPerformanceCellType.RemarkStatus, Title = remarkStatus.title, RemarkStatus = remarkStatus }));

        HeaderItems = headerItems;
    }

    private static StudentPerformanceHeaderViewModel AttendanceHeader(string title, AttendanceStatusEnum status) =>
        new() { Type = StudentPerformanceCellType.Attendance, Title = title, Icon = status.GetIcon(), ModifierIcon = status.GetModifierIcon() };

    /// <summary>
    /// Categories always get a column, single grades only with the "show all grades" setting.
    /// </summary>
    private void AddGradeHeaders(List<StudentPerformanceHeaderViewModel> headerItems, GradingCriteria gradingCriteria)
    {
        if (gradingCriteria.isCategory || _settingsService.ShowAllGrades)
        {
            // Single grades offer batch grading. A category offers Add grade only if it has a
            // parent and no subcategories, so the root final score and categories holding
            // categories get no menu.
            headerItems.Add(new StudentPerformanceHeaderViewModel
            {
                Type = StudentPerformanceCellType.Grade,
                Title = gradingCriteria.title,
                GradingCriteria = gradingCriteria,
                Color = _course.courseColor,
                ColorOpacity = gradingCriteria.isCategory ? 1 : 0.4,
                MenuItems = !gradingCriteria.isCategory
                    ? new List<MenuItemViewModel> { new MenuItemViewModel(Resources.GradeNow, new AsyncRelayCommand(() => PerformBatchGrading(_course, gradingCriteria))) }
                    : gradingCriteria.gradingcriteriaFK != null && !_dataService.GetGradingCriterias(gradingCriteria).Any(child => child.isCategory)
                        ? new List<MenuItemViewModel> { new MenuItemViewModel(Resources.AddGrade, new AsyncRelayCommand(() => AddGradeAtDate(gradingCriteria))) }
                        : new List<MenuItemViewModel>(),
            });
        }

        // Children are visited even when this criterion gets no column.
        foreach (var child in _dataService.GetGradingCriterias(gradingCriteria))
        {
            AddGradeHeaders(headerItems, child);
        }
    }

    /// <summary>
    /// A new grade of the category at a chosen date, with a grading key.
    /// </summary>
    private async Task AddGradeAtDate(GradingCriteria gradingCategory)
    {
        var dialog = _requestScopeFactory.CreateAddGradeAtDateDialog(_course, gradingCategory);
        // Saving runs through SaveNewGradeCommand as the primary button; the table is not reloaded
        // here.
        await _contentDialogService.ShowAsync(dialog, Resources.AddGrade, "AddGradeAtDateDialogTemplate", Resources.Save, dialog.SaveNewGradeCommand, Resources.Cancel, null);
    }

    /// <summary>
    /// Without force, rows that are already loaded are kept; with force the columns are read again too.
    /// </summary>
    public Task LoadStudents(bool force)
    {
        // Without force, a second call returns at once even if Init set another course since.
        if (_sortedStudents != null && !force)
        {
            return Task.CompletedTask;
        }

        // Headers must exist before the rows, because LoadCells maps over _headerItems.
        if (_headerItems == null || force)
        {
            LoadHeaderCells();
        }

        // The order follows the sorting settings at load time; changed settings show only after a
        // forced reload.
        var students = _dataService.GetStudents(_course)
            .OrderBy(student => student, new StudentComparer(_settingsService.SortByFirstName, _settingsService.SortByIdFirst, (GenderSortingStrategy)_settingsService.GenderSortingStrategy))
            .Select(student => new StudentPerformanceViewModel(_course, student, _requestScopeFactory.CreateStudentAvatar(student)))
            .ToList();

        foreach (var student in students)
        {
            LoadCounts(student);
            LoadCells(student);
        }

        // Assigned once after all rows are filled, so the view gets one change instead of one per
        // student.
        SortedStudents = new ObservableCollection<StudentPerformanceViewModel>(students);
        // Everything above runs synchronously; the Task return only serves awaiting callers.
        return Task.CompletedTask;
    }

    public void ReloadCells()
    {
        // Must follow LoadStudents, because _sortedStudents is null until then.
        foreach (var student in _sortedStudents)
        {
            LoadCells(student);
        }
    }

    public void UpdateStudentGrades(Student student)
    {
        // Before the first load _sortedStudents is null and the call does nothing; a student not
        // in the table is ignored as well.
        var row = _sortedStudents?.FirstOrDefault(row_ => row_.StudentModel.id == student.id);
        if (row != null)
        {
            LoadCells(row);
        }
    }

    public Task AttendanceChanged(AttendanceChangedMessage msg)
    {
        var row = _sortedStudents?.FirstOrDefault(row_ => row_.StudentModel.id == msg.StudentId);
        if (row != null)
        {
            // Counts and cells both depend on attendances, so both are reloaded for this one row.
            LoadCounts(row);
            LoadCells(row);
        }
        return Task.CompletedTask;
    }

    private void LoadCounts(StudentPerformanceViewModel row)
    {
        var attendances = _dataService.GetAttendances(_course, row.StudentModel, false);
        row.SetCounts(_dataService.GetMissingNoExcuseCount(attendances), _dataService.GetMissingWithExcuseCount(attendances), _dataService.GetLateCount(attendances),
            _dataService.GetLateExcusedCount(attendances), _dataService.GetNoHomeworkCount(attendances), _dataService.GetNoMaterialCount(attendances));
    }

    private void LoadCells(StudentPerformanceViewModel row)
    {
        var student = row.StudentModel;
        var courseMembership = _dataService.GetCourseMembership(_course, student);
        // Skip(6) drops the attendance headers; for example, 6 attendance, 3 grade and 2 remark
        // headers give 5 cells per row.
        row.Cells = _headerItems.Skip(6).Select(header =>
        {
            if (header.Type == StudentPerformanceCellType.Grade)
            {
                var gradingCriteria = header.GradingCriteria;
                // Editing a cell grades only this student, through the same dialog series as batch
                // grading.
                return new StudentPerformanceCellViewModel
                {
                    DisplayText = _requestScopeFactory.CreateGrade(_course, student, gradingCriteria).DisplayGrade,
                    IsBold = gradingCriteria.isCategory,
                    Color = gradingCriteria.isCategory ? _course.courseColor : null,
                    IsEditable = !gradingCriteria.isCategory,
                    EditCommand = new RelayCommand<object>(async _ => await GradeStudents(_course, gradingCriteria, new List<int> { student.id })),
                };
            }

            // Every non-grade header past index 6 is a remark status; its cell is hidden when the
            // sum is zero.
            var sum = _dataService.GetAttendanceRemarksSum(student, courseMembership, header.RemarkStatus);
            return new StudentPerformanceCellViewModel { DisplayText = sum.ToString(), IsVisible = sum > 0 };
        }).ToList();
    }

    /// <summary>
    /// Grades the criterion for every student of the table, one grade dialog after the other.
    /// </summary>
    public Task PerformBatchGrading(Course course, GradingCriteria gradingCriteria) =>
        GradeStudents(course, gradingCriteria, _dataService.GetStudents(course).Select(student => student.id).ToList());

    /// <summary>
    /// Cancelling a dialog stops the series; the rows are reloaded afterwards.
    /// </summary>
    private async Task GradeStudents(Course course, GradingCriteria gradingCriteria, List<int> studentIds)
    {
        // The service decides which students and appointments come back, and the dialogs follow
        // its order.
        var prepared = await _commandService.PrepareBatchGrading(course.id, gradingCriteria.id, studentIds);
        foreach (var student in prepared)
        {
            var grade = _requestScopeFactory.CreateStudentInCourseAppointmentGrade(course, student.Appointment, student.Student, student.Attendance, student.GradingCriteria,
                student.GradingRecord, student.CourseMembership);
            var result = await _contentDialogService.ShowAsync(grade, $"{gradingCriteria.title}: {student.Student.GetDisplayName(_settingsService)}", "ChooseGradeTemplate",
                Resources.WizardNext, null, Resources.Cancel, null);
            // Anything but the primary button, including closing the dialog, ends the series;
            // students already passed are not shown again.
            if (result != DialogResult.Primary)
            {
                break;
            }
        }
        // The forced reload rebuilds the headers and every row, even when only one student was
        // graded.
        await LoadStudents(true);
    }
}
