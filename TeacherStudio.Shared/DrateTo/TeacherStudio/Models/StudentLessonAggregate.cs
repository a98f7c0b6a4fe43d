namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// One student in one lesson: the attendance (null when none is recorded), its remark text and
/// remark statuses.
/// </summary>
public class StudentLessonAggregate
{
    public Student Student { get; set; }
    public Appointment Appointment { get; set; }
    public Attendance Attendance { get; set; }
    public string Remarks { get; set; }
    public List<RemarkStatus> RemarkStatuus { get; set; }
}

/// <summary>
/// The lessons of one student in one course.
/// </summary>
public class StudentLessonsAggregate
{
    public Student Student { get; set; }
    public Course Course { get; set; }
    public List<StudentLessonAggregate> Lessons { get; set; } = [];
}
