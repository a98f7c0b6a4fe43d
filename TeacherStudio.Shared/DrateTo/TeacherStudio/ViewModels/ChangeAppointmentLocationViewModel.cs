using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that changes the room of one lesson. Init must run before the primary button is used.
/// </summary>
public class ChangeAppointmentLocationViewModel(ICommandService commandService)
    : ContentDialogViewModelBase
{
    private Appointment _appointment;
    private readonly ICommandService _commandService = commandService;

    private string _location;
    public void Init(Appointment appointment)
    {
        _appointment = appointment;
        if (_appointment == null)
        {
            throw new ArgumentNullException(nameof(_appointment));
        }
        // Starts from the current room so an unedited confirm resends it unchanged.
        _location = _appointment.room;
    }
    public override string Title => Resources.AppointmentChangeLocation;

    public string Location { get => _location; set => SetProperty(ref _location, value); }
    public override string PrimaryButtonText => Resources.Change;

    protected override void PrimaryButtonCommandExecute()
    {
        _commandService.ChangeAppointmentLocation(_appointment.id, _location);
        // The lesson is reset before the schedule refresh is requested.
        Messenger.Send(new ResetAppointmentMessage(_appointment, false, false));
        Messenger.Send(new UpdateScheduleMessage());
    }
}
