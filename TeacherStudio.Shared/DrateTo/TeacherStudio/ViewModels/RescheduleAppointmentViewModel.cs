using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered for rescheduling an appointment; no caller uses members yet.
/// </summary>
public class RescheduleAppointmentViewModel : ObservableObject
{
}
