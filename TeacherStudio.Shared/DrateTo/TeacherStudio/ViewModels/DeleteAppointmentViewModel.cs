using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Confirms deleting one appointment or lesson; Init must run before the primary button is used.
/// </summary>
public class DeleteAppointmentViewModel(ICommandService commandService) : ContentDialogViewModelBase
{
    private readonly ICommandService _commandService = commandService;
    private Appointment _appointment;

    public void Init(Appointment appointment)
    {
        _appointment = appointment;
    }

    /// <summary>
    /// A set courseFK marks a lesson, so the title and message switch to the lesson texts.
    /// </summary>
    public override string Title => _appointment.courseFK != null ? Resources.DeleteLesson : Resources.DeleteAppointment;
    public string Message => _appointment.courseFK != null ? Resources.DeleteLessonMessage : Resources.DeleteAppointmentMessage;
    public override string PrimaryButtonText => Resources.Delete;

    protected override async void PrimaryButtonCommandExecute()
    {
        // The message is sent only after the awaited delete, so the schedule reloads without the
        // appointment.
        await _commandService.DeleteAppointment(_appointment.id);
        Messenger.Send(new UpdateScheduleMessage());
    }
}
