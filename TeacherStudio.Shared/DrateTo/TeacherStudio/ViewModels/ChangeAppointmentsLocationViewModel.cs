using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that changes the room of the series lessons from firstDay on. Init must run before the
/// primary button is used.
/// </summary>
public class ChangeAppointmentsLocationViewModel(ICommandService commandService)
    : ContentDialogViewModelBase
{
    private AppointmentRule _appointmentRule;
    private readonly ICommandService _commandService = commandService;

    private string _location;
    private DateTime _firstDay;

    public void Init(AppointmentRule appointmentRule, DateTime firstDay)
    {
        _appointmentRule = appointmentRule;
        if (_appointmentRule == null)
        {
            throw new ArgumentNullException(nameof(_appointmentRule));
        }
        _location = _appointmentRule.room;
        // Passed unchanged to the command service with the new room.
        _firstDay = firstDay;
    }
    public override string Title => Resources.AppointmentChangeLocation;
    public string Location { get => _location; set => SetProperty(ref _location, value); }
    public override string PrimaryButtonText => Resources.Change;

    protected override void PrimaryButtonCommandExecute()
    {
        _commandService.ChangeAppointmentsLocation(_appointmentRule.id, _location, _firstDay);
        Messenger.Send(new UpdateScheduleMessage());
    }
}
