using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Confirms deleting the whole series: the series from its earliest day on.
/// </summary>
public class DeleteAppointmentRuleViewModel(ICommandService commandService) : DeleteAppointmentsViewModel(commandService)
{
    public void Init(AppointmentRule appointmentRule) => Init(appointmentRule, DateTime.MinValue);
}
