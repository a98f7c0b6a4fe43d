using DrateTo.TeacherStudio.Models;
using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

public partial class CommandService
{
    /// <summary>
    /// Passes every argument unchanged into the event.
    /// </summary>
    public Task AddLessons(int courseId, string room, DateTime startsAt, DateTime lastDay, TimeSpan startsAtTime, TimeSpan endsAtTime, AppointmentRuleRepetitionEnum repeat, bool isDouble)
        => Send(new V1.AddLessons(courseId, room, startsAt, lastDay, startsAtTime, endsAtTime, repeat, isDouble));

    /// <summary>
    /// Each single-appointment change fills one part of ChangeAppointment and leaves the rest null.
    /// </summary>
    public Task ChangeAppointmentDay(int appointmentId, DateTime day) => Send(new V1.ChangeAppointment(appointmentId, day, null, null, null));

    public Task ChangeAppointmentTime(int appointmentId, TimeSpan startTime, TimeSpan endTime) => Send(new V1.ChangeAppointment(appointmentId, null, startTime, endTime, null));

    public Task ChangeAppointmentLocation(int appointmentId, string location) => Send(new V1.ChangeAppointment(appointmentId, null, null, null, location));

    // The whole series is the series from its earliest day on.

    public Task ChangeAppointmentRuleDay(int appointmentRuleId, DayOfWeek dayOfWeek) => ChangeAppointmentsDay(appointmentRuleId, dayOfWeek, DateTime.MinValue);

    public Task ChangeAppointmentRuleLocation(int appointmentRuleId, string location) => ChangeAppointmentsLocation(appointmentRuleId, location, DateTime.MinValue);

    /// <summary>
    /// firstDay limits the change to the part of the series from that day on.
    /// </summary>
    public Task ChangeAppointmentsDay(int appointmentRuleId, DayOfWeek dayOfWeek, DateTime firstDay)
        => Send(new V1.ChangeAppointments(appointmentRuleId, firstDay, dayOfWeek, null, null, null));

    public Task ChangeAppointmentsTime(int appointmentRuleId, TimeSpan startTime, TimeSpan endTime, DateTime firstDay)
        => Send(new V1.ChangeAppointments(appointmentRuleId, firstDay, null, startTime, endTime, null));

    public Task ChangeAppointmentsLocation(int appointmentRuleId, string location, DateTime firstDay)
        => Send(new V1.ChangeAppointments(appointmentRuleId, firstDay, null, null, null, location));

    /// <summary>
    /// Cancelling and accepting send the same event, with isCancelled true or false. Accepting
    /// sends a null text.
    /// </summary>
    public Task CancelAppointment(int appointmentId, string cancellation) => Send(new V1.CancelAppointment(appointmentId, true, cancellation));

    public Task AcceptAppointment(int appointmentId) => Send(new V1.CancelAppointment(appointmentId, false, null));

    /// <summary>
    /// Works like one appointment, applied to every day from firstDay to lastDay.
    /// </summary>
    public Task CancelDays(DateTime firstDay, DateTime lastDay, string cancellation) => Send(new V1.CancelDays(firstDay, lastDay, true, cancellation));

    public Task AcceptDays(DateTime firstDay, DateTime lastDay) => Send(new V1.CancelDays(firstDay, lastDay, false, null));

    /// <summary>
    /// The region travels in the event's Holiday property.
    /// </summary>
    public Task ChangeHolidays(string region) => Send(new V1.HolidaysChanged(region));
}
