using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface ICommandService
{
    /// <summary>
    /// Links the lesson to a OneNote page; returns the changed appointment.
    /// </summary>
    Task<Appointment> ChangeOneNotePage(int appointmentId, string oneNotePage);

    Task OptimizePictures();
}
