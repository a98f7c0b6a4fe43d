using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student's remark in one lesson of a course.
/// </summary>
public class StudentInCourseRemarkViewModel : ObservableObject
{
    private readonly IRequestScopeFactory _requestScopeFactory;

    private AppointmentViewModel _appointment;
    private AttendanceViewModel _attendance;

    public StudentInCourseRemarkViewModel(IRequestScopeFactory requestScopeFactory)
    {
        _requestScopeFactory = requestScopeFactory;
    }

    /// <summary>
    /// course may be null; the lesson then has no course.
    /// </summary>
    public void Init(CourseViewModel course, Student student, Appointment appointment, Attendance attendance)
    {
        _appointment = _requestScopeFactory.CreateAppointment(course?.Course, appointment);
        _attendance = new AttendanceViewModel();
        _attendance.Init(attendance);
    }

    public AppointmentViewModel Appointment => _appointment;

    public AttendanceViewModel Attendance => _attendance;

    public string Remarks => _attendance.Remarks;
}
