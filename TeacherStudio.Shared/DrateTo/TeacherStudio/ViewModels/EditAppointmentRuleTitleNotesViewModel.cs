using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that edits title and notes of the whole series: the series from its earliest day on.
/// </summary>
public class EditAppointmentRuleTitleNotesViewModel(ICommandService commandService) : EditAppointmentsTitleNotesViewModel(commandService)
{
    public void Init(AppointmentRule appointmentRule) => Init(appointmentRule, DateTime.MinValue);
}
