using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that changes start and end time of the whole series: the series from its earliest day on.
/// </summary>
public class ChangeAppointmentRuleTimeViewModel(ICommandService commandService) : ChangeAppointmentsTimeViewModel(commandService)
{
    public void Init(AppointmentRule appointmentRule) => Init(appointmentRule, DateTime.MinValue);
}
