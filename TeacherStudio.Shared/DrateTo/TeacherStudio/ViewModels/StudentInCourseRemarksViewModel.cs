using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The lessons of a student in a course that hold a remark or a notable attendance, by date.
/// </summary>
public class StudentInCourseRemarksViewModel : ObservableObject
{
    private readonly IDataService _dataService;
    private readonly IRequestScopeFactory _requestScopeFactory;

    private List<StudentInCourseRemarkViewModel> _remarks;

    public StudentInCourseRemarksViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory)
    {
        _dataService = dataService;
        _requestScopeFactory = requestScopeFactory;
    }

    public void Init(Course course, Student student)
    {
        // Each attendance costs one GetAppointment lookup. The list is ordered by lesson start and
        // built once, so later changes need a new Init.
        _remarks = _dataService.GetAttendancesWithRelevantInfo(course, student)
            .Select(attendance => (attendance, appointment: _dataService.GetAppointment(attendance)))
            .OrderBy(item => item.appointment.FirstDayWithTime)
            .Select(item => _requestScopeFactory.CreateStudentInCourseRemark(null, student, item.appointment, item.attendance))
            .ToList();
    }

    public List<StudentInCourseRemarkViewModel> Remarks => _remarks;
}
