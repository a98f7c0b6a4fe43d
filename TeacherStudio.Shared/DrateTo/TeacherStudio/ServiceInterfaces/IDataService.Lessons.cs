using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface IDataService
{
    List<CourseAppointmentAppointmentRuleAggregate> GetCourseAppointmentAppointmentRules(List<DateTime> dates);
    List<Appointment> GetAppointments(Course course, bool fromCache);
    /// <summary>
    /// Returns the date after the given one for the given repetition.
    /// </summary>
    DateTime CalculateNextDateTime(AppointmentRuleRepetitionEnum frequency, DateTime date);
    BlockerEvents? GetBlockerEvent(DateTime start, DateTime end);
    /// <summary>
    /// Returns whether the appointment has grades and gives them back as text in grades.
    /// </summary>
    bool HasGrades(Appointment appointment, out string grades);
}
