using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Attendance facet of an appointment screen: the course's students with their attendance in the
/// lesson.
/// </summary>
public partial class CourseAppointmentAttendancesViewModel : FacetteItemViewModel
{
    private readonly IDataService _dataService;
    private readonly IAttendancesDataService _attendancesDataService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly ICommandService _commandService;

    private Course _course;
    private Appointment _appointment;
    private List<LessonDetailStudentRowViewModel> _students;
    private LessonDetailSeatingPlanViewModel _seatingPlan;
    private RelayCommand<LessonDetailStudentRowViewModel> _changeHomeworkMissingCommand;
    private RelayCommand<LessonDetailStudentRowViewModel> _changeMaterialMissingCommand;

    public CourseAppointmentAttendancesViewModel(IDataService dataService, IAttendancesDataService attendancesDataService, IRequestScopeFactory requestScopeFactory, ICommandService commandService)
    {
        _dataService = dataService;
        _attendancesDataService = attendancesDataService;
        _requestScopeFactory = requestScopeFactory;
        _commandService = commandService;

        // The rows are read again after a change, so a record the dialog created reaches its cell.
        Messenger.Register<AttendanceChangedMessage>(this, (r, m) => UpdateAsync());
        // A changed student also changes the rows.
        Messenger.Register<StudentChangedMessage>(this, (r, m) => UpdateAsync());
    }

    public void Init(Course course, Appointment appointment)
    {
        _course = course;
        _appointment = appointment;
    }

    public override string Title =>
        Resources.Attendance;

    public List<LessonDetailStudentRowViewModel> Students
    {
        get => _students;
        private set => SetProperty(ref _students, value);
    }

    /// <summary>
    /// The same rows on the course's seating plan.
    /// </summary>
    public LessonDetailSeatingPlanViewModel SeatingPlan
    {
        get => _seatingPlan;
        private set => SetProperty(ref _seatingPlan, value);
    }

    protected override async Task LoadInternalAsync()
    {
        // Rows are read on a worker thread; the seating plan is built afterwards from the same
        // rows.
        Students = await Task.Run(() => _attendancesDataService.GetStudentLessonAggregates(_course, _appointment).Select(lesson => new LessonDetailStudentRowViewModel
        {
            Lesson = lesson,
            Attendances = this,
            Attendance = _requestScopeFactory.CreateAttendanceStatusCell(_course, lesson.Student, _appointment, lesson.Attendance)
        }).ToList());

        SeatingPlan = _requestScopeFactory.CreateLessonDetailSeatingPlan(_course, Students);
        // No students show the empty state.
        IsLoadedHasItems = Students.Count > 0;
        IsLoadedHasNoItems = !IsLoadedHasItems;
    }

    public RelayCommand<LessonDetailStudentRowViewModel> ChangeHomeworkMissingCommand =>
        _changeHomeworkMissingCommand ??= new RelayCommand<LessonDetailStudentRowViewModel>(row => ChangeHomeworkMaterialMissing(row, !row.HomeworkMissing, row.MaterialMissing));

    public RelayCommand<LessonDetailStudentRowViewModel> ChangeMaterialMissingCommand =>
        _changeMaterialMissingCommand ??= new RelayCommand<LessonDetailStudentRowViewModel>(row => ChangeHomeworkMaterialMissing(row, row.HomeworkMissing, !row.MaterialMissing));

    private async void ChangeHomeworkMaterialMissing(LessonDetailStudentRowViewModel row, bool homeworkMissing, bool materialMissing)
    {
        var membership = _dataService.GetCourseMembership(_course, row.Lesson.Student);
        // A row without an attendance record passes id 0.
        await _commandService.ChangeHomeworkMaterialMissing(membership.id, _appointment.id, row.Lesson.Attendance?.id ?? 0, homeworkMissing, materialMissing);
        // Reads the rows again so a record the command created reaches its row.
        await UpdateAsync();
    }

    public override void UpdateSelectedItem(Model selectedItem)
    {
        // Selecting the same appointment again does not reload.
        if (selectedItem is Appointment appointment && appointment.id != _appointment.id)
        {
            _appointment = appointment;
            UpdateAsync();
        }
    }
}
