using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that changes the room of a whole series. Init must run before the primary button is used.
/// </summary>
public class ChangeAppointmentRuleLocationViewModel(ICommandService commandService)
    : ContentDialogViewModelBase
{
    private AppointmentRule _appointmentRule;
    private readonly ICommandService _commandService = commandService;

    private string _location;
    public void Init(AppointmentRule appointmentRule)
    {
        _appointmentRule = appointmentRule;
        if (_appointmentRule == null)
        {
            throw new ArgumentNullException(nameof(_appointmentRule));
        }
        // Starts from the series' current room so an unedited confirm resends it unchanged.
        _location = _appointmentRule.room;
    }
    public override string Title => Resources.AppointmentChangeLocation;

    public string Location { get => _location; set => SetProperty(ref _location, value); }
    public override string PrimaryButtonText => Resources.Change;

    protected override void PrimaryButtonCommandExecute()
    {
        _commandService.ChangeAppointmentRuleLocation(_appointmentRule.id, _location);
        Messenger.Send(new UpdateScheduleMessage());
    }
}
