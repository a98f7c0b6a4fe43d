using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Tells the screens showing an appointment to reload it.
/// </summary>
public record ResetAppointmentMessage(Appointment Appointment, bool LessonsHaveBeenMoved, bool ResetGrades);
