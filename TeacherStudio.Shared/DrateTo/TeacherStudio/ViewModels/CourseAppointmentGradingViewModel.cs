using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Grading facet of an appointment screen: per student a grade cell for each grade given in the
/// lesson.
/// </summary>
public class CourseAppointmentGradingViewModel : FacetteItemViewModel
{
    private readonly IDataService _dataService;
    private readonly IAttendancesDataService _attendancesDataService;
    private readonly IRequestScopeFactory _requestScopeFactory;

    private Course _course;
    private Appointment _appointment;
    private List<LessonDetailStudentRowViewModel> _students;
    private LessonDetailSeatingPlanViewModel _seatingPlan;

    public CourseAppointmentGradingViewModel(IDataService dataService, IAttendancesDataService attendancesDataService, IRequestScopeFactory requestScopeFactory)
    {
        _dataService = dataService;
        _attendancesDataService = attendancesDataService;
        _requestScopeFactory = requestScopeFactory;

        // "Grade now" adds a grade to the lesson, and a student may join the course.
        Messenger.Register<RecalculateGradesMessage>(this, (r, m) => UpdateAsync());
        Messenger.Register<StudentChangedMessage>(this, (r, m) => UpdateAsync());
    }

    public void Init(Course course, Appointment appointment)
    {
        _course = course;
        _appointment = appointment;
    }

    public override string Title =>
        Resources.Grading;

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

    /// <summary>
    /// The lesson's grades are the criteria with a record on one of its attendances.
    /// </summary>
    protected override async Task LoadInternalAsync()
    {
        // All data reads run on a worker thread.
        Students = await Task.Run(() =>
        {
            var gradingSystem = _dataService.GetGradingSystem(_course);
            var lessons = _attendancesDataService.GetStudentLessonAggregates(_course, _appointment);
            // Categories are skipped, and a criterion counts only if some student's attendance has
            // a record for it; every row gets the same columns in the same order.
            var gradingCriterias = _dataService.GetGradingCriterias(_course).Where(gradingCriteria => !gradingCriteria.isCategory
                && lessons.Any(lesson => lesson.Attendance != null && _dataService.GetGradingRecord(gradingCriteria, lesson.Attendance) != null)).ToList();
            return lessons.Select(lesson => new LessonDetailStudentRowViewModel
            {
                Lesson = lesson,
                Grades = gradingCriterias.Select(gradingCriteria => _requestScopeFactory.CreateGradeCell(_course, lesson, gradingSystem, _dataService.GetGradingKey(gradingCriteria), gradingCriteria,
                    lesson.Attendance == null ? null : _dataService.GetGradingRecord(gradingCriteria, lesson.Attendance))).ToList()
            }).ToList();
        });

        SeatingPlan = _requestScopeFactory.CreateLessonDetailSeatingPlan(_course, Students);
        // All rows share one column count, so this is false when no criterion qualified or there
        // are no students.
        IsLoadedHasItems = Students.Any(student => student.Grades.Count > 0);
        IsLoadedHasNoItems = !IsLoadedHasItems;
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
