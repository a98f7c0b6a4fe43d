using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student's grade for one criterion in one lesson, shown in the "ChooseGradeTemplate".
/// </summary>
public class StudentInCourseAppointmentGradeViewModel : ObservableObject
{
    private Course _course;
    private Appointment _appointment;
    private Student _student;
    private Attendance _attendance;
    private GradingCriteria _gradingCriteria;
    private GradingRecord _gradingRecord;
    private CourseMembership _courseMembership;
    private string _editRemark;

    public void Init(Course course, Appointment appointment, Student student, Attendance attendance, GradingCriteria gradingCriteria, GradingRecord gradingRecord, CourseMembership courseMembership)
    {
        _course = course;
        _appointment = appointment;
        _student = student;
        _attendance = attendance;
        _gradingCriteria = gradingCriteria;
        _gradingRecord = gradingRecord;
        _courseMembership = courseMembership;
    }

    public Attendance Attendance => _attendance;

    /// <summary>
    /// The remark as edited in the dialog; the caller saves it when it differs from the record's.
    /// </summary>
    public string EditRemark
    {
        get => _editRemark;
        set => SetProperty(ref _editRemark, value);
    }
}
