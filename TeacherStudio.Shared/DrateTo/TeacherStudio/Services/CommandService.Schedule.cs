using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.Services;

// Appointments without a course, deleting (a whole series: from DateTime.MinValue on), and the
// double-lesson and blocking flags change the rows through the data service directly. An
// appointment's title and notes are its descriptionShort and descriptionLong, the series' its
// title and description.
public partial class CommandService
{
    public Task AddAppointments(string title, string location, DateTime startsAt, DateTime lastDay, TimeSpan startsAtTime, TimeSpan endsAtTime, AppointmentRuleRepetitionEnum repeat)
    {
        // An appointment without an end time lasts the whole day; lastDay is the start of the day after.
        var isAllDay = endsAtTime <= startsAtTime;
        // Start and end both at 08:00 make an all-day series. End 09:00 after start 08:00 does
        // not.
        var appointmentRule = new AppointmentRule
        {
            title = title, room = location, firstDay = startsAt.Date, lastDay = lastDay.Date,
            startTime = startsAtTime, endTime = endsAtTime, frequency = (int)repeat, isAllDay = isAllDay,
        };
        // The rule goes in first because its id becomes each appointment's appointmentruleFK.
        dataService.InsertObject(appointmentRule);
        // Runs by date from startsAt to lastDay inclusive. A start after lastDay inserts the rule
        // with no appointments. CalculateNextDateTime must return a later day, or the loop never
        // ends.
        for (var day = startsAt.Date; day <= lastDay.Date; day = dataService.CalculateNextDateTime(repeat, day))
        {
            dataService.InsertObject(new Appointment
            {
                appointmentruleFK = appointmentRule.id, firstDay = day, lastDay = isAllDay ? day.AddDays(1) : day,
                startTime = startsAtTime, endTime = isAllDay ? TimeSpan.Zero : endsAtTime, isAllDay = isAllDay,
                room = location, descriptionShort = title,
            });
        }
        return Task.CompletedTask;
    }

    public Task DeleteAppointment(int appointmentId)
    {
        var appointment = dataService.GetAppointment(appointmentId);
        // The rule is found through the appointment, so fetch it before the appointment is
        // deleted.
        var appointmentRule = dataService.GetAppointmentRule(appointment);
        dataService.DeleteObject(appointment);
        DeleteIfEmpty(appointmentRule);
        return Task.CompletedTask;
    }

    public Task DeleteAppointments(int appointmentRuleId, DateTime firstDay)
    {
        AppointmentRule? appointmentRule = null;
        // GetAppointments returns a list, so deleting inside the loop does not disturb the
        // iteration.
        foreach (var appointment in GetAppointments(appointmentRuleId, firstDay))
        {
            // The rule comes from the first matching appointment. With no match nothing is deleted
            // and the rule stays.
            appointmentRule ??= dataService.GetAppointmentRule(appointment);
            dataService.DeleteObject(appointment);
        }
        DeleteIfEmpty(appointmentRule);
        return Task.CompletedTask;
    }

    public Task ChangeIsDouble(int appointmentId, bool isDouble)
        => ChangeAppointment(appointmentId, appointment => appointment.isDouble = isDouble);

    public Task ChangeAppointmentRuleIsDouble(int appointmentRuleId, bool isDouble)
        => ChangeAppointmentRule(appointmentRuleId, appointmentRule => appointmentRule.isDouble = isDouble, appointment => appointment.isDouble = null);

    public Task ChangeIsBlockingLessons(int appointmentId, bool isBlockingLessons)
        => ChangeAppointment(appointmentId, appointment => appointment.cancelsLessons = isBlockingLessons);

    public Task ChangeAppointmentRuleIsBlockingLessons(int appointmentRuleId, bool isBlockingLessons)
        => ChangeAppointmentRule(appointmentRuleId, appointmentRule => appointmentRule.cancelsLessons = isBlockingLessons, appointment => appointment.cancelsLessons = null);

    public Task ChangeAppointmentsTitleNotes(int appointmentRuleId, string title, string notes, DateTime firstDay)
    {
        AppointmentRule? appointmentRule = null;
        foreach (var appointment in GetAppointments(appointmentRuleId, firstDay))
        {
            appointmentRule ??= dataService.GetAppointmentRule(appointment);
            appointment.descriptionShort = title;
            appointment.descriptionLong = notes;
            dataService.UpdateObject(appointment);
        }
        // The series keeps its title unless it changes as a whole.
        if (appointmentRule != null && firstDay.Date <= appointmentRule.firstDay)
        {
            appointmentRule.title = title;
            appointmentRule.description = notes;
            dataService.UpdateObject(appointmentRule);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Compares against firstDay's date, so any time on that day still includes that day.
    /// DateTime.MinValue takes the whole series.
    /// </summary>
    private List<Appointment> GetAppointments(int appointmentRuleId, DateTime firstDay)
        => dataService.GetAppointments().Where(appointment => appointment.appointmentruleFK == appointmentRuleId && appointment.firstDay >= firstDay.Date).ToList();

    private Task ChangeAppointment(int appointmentId, Action<Appointment> change)
    {
        var appointment = dataService.GetAppointment(appointmentId);
        change(appointment);
        dataService.UpdateObject(appointment);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The appointments of the series follow the series again.
    /// </summary>
    private Task ChangeAppointmentRule(int appointmentRuleId, Action<AppointmentRule> change, Action<Appointment> reset)
    {
        // The rule is reached only through its appointments, so a series with none stays
        // unchanged.
        var appointments = GetAppointments(appointmentRuleId, DateTime.MinValue);
        if (appointments.Count == 0)
            return Task.CompletedTask;
        var appointmentRule = dataService.GetAppointmentRule(appointments[0]);
        change(appointmentRule);
        dataService.UpdateObject(appointmentRule);
        foreach (var appointment in appointments)
        {
            // reset nulls the appointment's own value, so the value just set on the rule applies
            // again.
            reset(appointment);
            dataService.UpdateObject(appointment);
        }
        return Task.CompletedTask;
    }

    private void DeleteIfEmpty(AppointmentRule? appointmentRule)
    {
        // Removes a series once its last appointment is gone. A null rule does nothing.
        if (appointmentRule != null && !dataService.GetAppointments().Any(appointment => appointment.appointmentruleFK == appointmentRule.id))
            dataService.DeleteObject(appointmentRule);
    }
}
