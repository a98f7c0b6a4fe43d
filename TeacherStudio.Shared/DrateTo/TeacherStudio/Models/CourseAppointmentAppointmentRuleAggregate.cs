namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// An appointment shown in the schedule with its rule and course (null for one without course);
/// IsCloudAppointment marks one read from an online calendar.
/// </summary>
public class CourseAppointmentAppointmentRuleAggregate
{
    public Course Course { get; set; }
    public Appointment Appointment { get; set; }
    public AppointmentRule AppointmentRule { get; set; }
    public bool IsCloudAppointment { get; set; }

    /// <summary>
    /// Marks a student's birthday shown as an all-day appointment; it recurs every year.
    /// </summary>
    public bool IsBirthday { get; set; }

    /// <summary>
    /// The first day of the span the appointment was loaded for.
    /// </summary>
    public DateTime LoadingDate { get; set; }
}
