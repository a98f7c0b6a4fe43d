using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student's grade for one criterion in one lesson, shown in the "ChooseGradeTemplate".
/// </summary>
public class StudentInCourseAppointmentGradeViewModel : ObservableObject
{
    private readonly IDataService _dataService;

    private Course _course;
    private Appointment _appointment;
    private Student _student;
    private Attendance _attendance;
    private GradingCriteria _gradingCriteria;
    private GradingRecord _gradingRecord;
    private CourseMembership _courseMembership;
    private string _editRemark;
    private RelayCommand<GradeToChooseViewModel> _chooseGradeCommand;

    public StudentInCourseAppointmentGradeViewModel(IDataService dataService)
    {
        _dataService = dataService;
    }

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

    private GradingSystemEnum GradingSystem => _dataService.GetGradingSystem(_course);

    private GradingKey GradingKey => _dataService.GetGradingKey(_gradingCriteria);

    public string DisplayGrade => GradingSystem.GetDisplayValue(_gradingCriteria, GradingKey, _gradingRecord);

    /// <summary>
    /// The grades of the course's grading system, best first; under a grading key the points (or
    /// percent) from the maximum down, as the record stores them.
    /// </summary>
    public List<GradeToChooseViewModel> GradesToChoose
    {
        get
        {
            var gradingKey = GradingKey;
            if (gradingKey == null)
            {
                return GradingSystem.GetScale().Select((title, grade) => new GradeToChooseViewModel { Title = title, Grade = grade }).ToList();
            }
            var maxPoints = gradingKey.usePercent ? 100 : _gradingCriteria.gradingKeyMaxPoints ?? gradingKey.maxPoints ?? 0;
            return Enumerable.Range(0, maxPoints + 1).Reverse().Select(points => new GradeToChooseViewModel { Title = points.ToString(), Grade = points }).ToList();
        }
    }

    public RelayCommand<GradeToChooseViewModel> ChooseGradeCommand => _chooseGradeCommand ??= new RelayCommand<GradeToChooseViewModel>(ChooseGradeCommandExecute);

    /// <summary>
    /// Stores the grade in the student's record of the criterion, making the record (dated on the
    /// lesson, today without one) if there is none yet.
    /// </summary>
    private void ChooseGradeCommandExecute(GradeToChooseViewModel gradeToChoose)
    {
        _gradingRecord ??= _dataService.GetGradingRecord(_gradingCriteria, _courseMembership);
        if (_gradingRecord == null)
        {
            _gradingRecord = new GradingRecord
            {
                gradingcriteriaFK = _gradingCriteria.id,
                coursemembershipFK = _courseMembership.id,
                studentFk = _student.id,
                attendanceFK = _attendance?.IsNew == false ? _attendance.id : null,
                date = _appointment?.firstDay.Date ?? DateTime.Today,
                grade = gradeToChoose.Grade,
            };
            _dataService.InsertObject(_gradingRecord);
        }
        else
        {
            _gradingRecord.grade = gradeToChoose.Grade;
            _dataService.UpdateObject(_gradingRecord);
        }
        OnPropertyChanged(nameof(DisplayGrade));
        WeakReferenceMessenger.Default.Send(new ReloadTableRowStudentGradesMessage(_student));
    }
}
