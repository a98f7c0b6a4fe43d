using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Confirms deleting the appointments of a series from firstDay on; Init must run before the
/// primary button is used.
/// </summary>
public class DeleteAppointmentsViewModel(ICommandService commandService) : ContentDialogViewModelBase
{
    private readonly ICommandService _commandService = commandService;
    private AppointmentRule _appointmentRule;
    private DateTime _firstDay;

    public void Init(AppointmentRule appointmentRule, DateTime firstDay)
    {
        _appointmentRule = appointmentRule;
        _firstDay = firstDay;
    }

    /// <summary>
    /// A rule with courseFK set is a lesson series and gets the lesson texts.
    /// </summary>
    public override string Title => _appointmentRule.courseFK != null ? Resources.DeleteLessonRule : Resources.DeleteAppointmentRule;
    public string Message => _appointmentRule.courseFK != null ? Resources.DeleteLessonMessage : Resources.DeleteAppointmentRuleMessage;
    public override string PrimaryButtonText => Resources.Delete;

    protected override async void PrimaryButtonCommandExecute()
    {
        // firstDay is passed unchanged, as given to Init.
        await _commandService.DeleteAppointments(_appointmentRule.id, _firstDay);
        // Sent after the awaited delete, so the schedule reloads without the removed appointments.
        Messenger.Send(new UpdateScheduleMessage());
    }
}
