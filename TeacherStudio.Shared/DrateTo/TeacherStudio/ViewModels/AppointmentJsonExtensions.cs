using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Start and end carry day and time together; the lowercase names are the JSON model's field names.
/// </summary>
public static class AppointmentJsonExtensions
{
    /// <summary>
    /// The lesson as the print template reads it.
    /// </summary>
    public static Models.Json.Appointment ToJsonAppointment(this Appointment appointment) => new()
    {
        startsat = appointment.FirstDayWithTime,
        endsat = appointment.LastDayWithTime,
        descriptionshort = appointment.descriptionShort,
        descriptionlong = appointment.descriptionLong,
        preparations = appointment.preparations
    };
}
