using DrateTo.TeacherStudio.Models;
using V1 = DrateTo.TeacherStudio.ServiceInterfaces.V1;

namespace DrateTo.TeacherStudio.Services;

public partial class CommandService
{
    public async Task<Appointment> ChangeOneNotePage(int appointmentId, string oneNotePage)
    {
        var appointment = dataService.GetAppointment(appointmentId);
        // Passes the current title and notes, so only the page changes.
        await Send(new V1.ChangeLessonPlan(appointmentId, appointment.descriptionShort, appointment.descriptionLong, oneNotePage));
        // Reads the appointment again to return it as the event left it.
        return dataService.GetAppointment(appointmentId);
    }

    public Task OptimizePictures() => dataService.OptimizePictures();
}
