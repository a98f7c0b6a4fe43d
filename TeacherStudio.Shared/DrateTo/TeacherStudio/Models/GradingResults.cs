namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// What batch grading needs for one student: the lesson's attendance and appointment, and the
/// record to grade (new when none exists).
/// </summary>
public class PrepareBatchGradeStudent
{
    public PrepareBatchGradeStudent(Student student, Attendance attendance, Appointment appointment,
        GradingCriteria gradingCriteria, GradingRecord gradingRecord, CourseMembership courseMembership)
    {
        Student = student;
        Attendance = attendance;
        Appointment = appointment;
        GradingCriteria = gradingCriteria;
        GradingRecord = gradingRecord;
        CourseMembership = courseMembership;
    }

    public Student Student { get; }
    public Attendance Attendance { get; }
    public Appointment Appointment { get; }
    public GradingCriteria GradingCriteria { get; }
    public GradingRecord GradingRecord { get; }
    public CourseMembership CourseMembership { get; }
}

/// <summary>
/// A new grade column and whether any student got a record in it.
/// </summary>
public class AddNewGradeResult
{
    public AddNewGradeResult(GradingCriteria gradingCriteria, bool graded)
    {
        GradingCriteria = gradingCriteria;
        Graded = graded;
    }

    public GradingCriteria GradingCriteria { get; }
    public bool Graded { get; }
}
