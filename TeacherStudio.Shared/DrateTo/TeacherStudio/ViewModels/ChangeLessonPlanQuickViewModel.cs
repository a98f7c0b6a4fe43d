using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that edits topic and description of one lesson; Init must run before the primary button
/// is used.
/// </summary>
public class ChangeLessonPlanQuickViewModel(ICommandService commandService) : ContentDialogViewModelBase
{
    private readonly ICommandService _commandService = commandService;
    private Appointment _appointment;
    private string _topic;
    private string _description;

    public void Init(Appointment appointment)
    {
        _appointment = appointment;
        // Copies, so the appointment changes only when the primary button saves.
        _topic = appointment.descriptionShort;
        _description = appointment.descriptionLong;
    }

    public override string Title => Resources.EditLessonPlanQuick;
    public override string PrimaryButtonText => Resources.Save;
    public string Topic { get => _topic; set => SetProperty(ref _topic, value); }
    public string Description { get => _description; set => SetProperty(ref _description, value); }

    protected override async void PrimaryButtonCommandExecute()
    {
        await _commandService.UpdateLessonPlan(_appointment.id, _topic, _description);
        // The saved values go into the local appointment after the command, so the messages carry
        // them without a new read.
        _appointment.descriptionShort = _topic;
        _appointment.descriptionLong = _description;
        Messenger.Send(new ResetAppointmentMessage(_appointment, false, false));
        Messenger.Send(new UpdateScheduleMessage());
    }
}
