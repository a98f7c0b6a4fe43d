using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that edits title and notes of the series' appointments from firstDay on; Init must run
/// before the primary button is used.
/// </summary>
public class EditAppointmentsTitleNotesViewModel(ICommandService commandService) : ContentDialogViewModelBase
{
    private readonly ICommandService _commandService = commandService;
    private AppointmentRule _appointmentRule;
    private DateTime _firstDay;
    private string _topic;
    private string _description;

    public void Init(AppointmentRule appointmentRule, DateTime firstDay)
    {
        _appointmentRule = appointmentRule;
        _firstDay = firstDay;
        // The fields start from the rule's title and description, so saving without edits writes
        // them back unchanged.
        _topic = appointmentRule.title;
        _description = appointmentRule.description;
    }

    public override string Title => Resources.AppointmentEdit;
    public override string PrimaryButtonText => Resources.Save;
    public string Topic { get => _topic; set => SetProperty(ref _topic, value); }
    public string Description { get => _description; set => SetProperty(ref _description, value); }

    protected override async void PrimaryButtonCommandExecute()
    {
        // Sends the edited fields; the rule object passed to Init is not changed here.
        await _commandService.ChangeAppointmentsTitleNotes(_appointmentRule.id, _topic, _description, _firstDay);
        // Sent only after the change has been awaited, so the reloaded schedule shows the new
        // texts.
        Messenger.Send(new UpdateScheduleMessage());
    }
}
