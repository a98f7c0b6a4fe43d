using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface ICommandService
{
    Task AddAppointments(string title, string location, DateTime startsAt, DateTime lastDay, TimeSpan startsAtTime, TimeSpan endsAtTime, AppointmentRuleRepetitionEnum repeat);

    Task DeleteAppointment(int appointmentId);
    /// <summary>
    /// Deletes the rule's appointments from firstDay on, not the whole series.
    /// </summary>
    Task DeleteAppointments(int appointmentRuleId, DateTime firstDay);

    /// <summary>
    /// Each flag can be set on one appointment or on its rule.
    /// </summary>
    Task ChangeIsDouble(int appointmentId, bool isDouble);
    Task ChangeAppointmentRuleIsDouble(int appointmentRuleId, bool isDouble);
    Task ChangeIsBlockingLessons(int appointmentId, bool isBlockingLessons);
    Task ChangeAppointmentRuleIsBlockingLessons(int appointmentRuleId, bool isBlockingLessons);

    Task ChangeAppointmentsTitleNotes(int appointmentRuleId, string title, string notes, DateTime firstDay);
}
