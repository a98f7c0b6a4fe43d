using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface ICommandService
{
    /// <summary>
    /// Creates lessons for the course from startsAt up to lastDay at the given times, repeated as
    /// repeat says.
    /// </summary>
    Task AddLessons(int courseId, string room, DateTime startsAt, DateTime lastDay, TimeSpan startsAtTime, TimeSpan endsAtTime, AppointmentRuleRepetitionEnum repeat, bool isDouble);

    /// <summary>
    /// The singular forms change one appointment. The rule forms change the rule, and the plural
    /// forms change the rule's appointments from firstDay on.
    /// </summary>
    Task ChangeAppointmentDay(int appointmentId, DateTime day);
    Task ChangeAppointmentTime(int appointmentId, TimeSpan startTime, TimeSpan endTime);
    Task ChangeAppointmentLocation(int appointmentId, string location);
    Task ChangeAppointmentRuleDay(int appointmentRuleId, DayOfWeek dayOfWeek);
    Task ChangeAppointmentRuleLocation(int appointmentRuleId, string location);
    Task ChangeAppointmentsDay(int appointmentRuleId, DayOfWeek dayOfWeek, DateTime firstDay);
    Task ChangeAppointmentsTime(int appointmentRuleId, TimeSpan startTime, TimeSpan endTime, DateTime firstDay);
    Task ChangeAppointmentsLocation(int appointmentRuleId, string location, DateTime firstDay);

    Task CancelAppointment(int appointmentId, string cancellation);
    Task AcceptAppointment(int appointmentId);
    /// <summary>
    /// Applies to every day from firstDay to lastDay; cancellation is the text stored with each
    /// cancelled appointment.
    /// </summary>
    Task CancelDays(DateTime firstDay, DateTime lastDay, string cancellation);
    Task AcceptDays(DateTime firstDay, DateTime lastDay);

    Task ChangeHolidays(string region);
}
