using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that moves one lesson to another date. Init must run before the primary button is used.
/// </summary>
public class ChangeAppointmentDayViewModel(ICommandService commandService)
    : ContentDialogViewModelBase
{
    private Appointment _appointment;
    private readonly ICommandService _commandService = commandService;

    private DateTime _day;

    public void Init(Appointment appointment)
    {
        _appointment = appointment;
        // Null is rejected after the field is assigned, so a failed Init leaves the field null.
        if (_appointment == null)
        {
            throw new ArgumentNullException(nameof(_appointment));
        }
        _day = _appointment.firstDay;
    }
    public override string Title => Resources.AppointmentChangeDay;
    public DateTime Day { get => _day; set => SetProperty(ref _day, value); }
    public override string PrimaryButtonText => Resources.Move;


    protected override void PrimaryButtonCommandExecute()
    {
        // Only the date part is sent; any time of day in Day is dropped.
        _commandService.ChangeAppointmentDay(_appointment.id, _day.Date);
        // The lesson is reset before the schedule refresh is requested.
        Messenger.Send(new ResetAppointmentMessage(_appointment, false, false));
        Messenger.Send(new UpdateScheduleMessage());
    }
}
