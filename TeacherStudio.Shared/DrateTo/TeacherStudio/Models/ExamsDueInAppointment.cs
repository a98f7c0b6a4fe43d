namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Pairs an appointment with the title of a grading criterion due in it.
/// </summary>
public class ExamsDueInAppointment
{
    public int appointmentId { get; set; }
    public string criteriaTitle { get; set; }
}
