namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// One column of the grades overview: its date and the grades in it.
/// </summary>
public class DateTimeColumnAggregate
{
    public int Column { get; set; }
    public DateTime Date { get; set; }
    public List<StudentGradeAggregate> Grades { get; set; } = [];
}

public class StudentGradeAggregate
{
    public Student Student { get; set; }
    public string Grade { get; set; }
    public string GradeTitle { get; set; }
}
