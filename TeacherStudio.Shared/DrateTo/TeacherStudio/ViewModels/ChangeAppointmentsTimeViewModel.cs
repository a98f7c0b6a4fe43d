using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that changes start and end time of the series lessons from firstDay on. The button stays
/// disabled until a time is edited.
/// </summary>
public class ChangeAppointmentsTimeViewModel(ICommandService commandService)
    : ContentDialogViewModelBase
{
    private AppointmentRule _appointmentRule;
    private readonly ICommandService _commandService = commandService;

    private TimeSpan _startTime;
    private TimeSpan _endTime;
    private  DateTime _firstDay;
    private bool _isModified;

    public void Init(AppointmentRule appointmentRule, DateTime firstDay)
    {
        _appointmentRule = appointmentRule;
        if (_appointmentRule == null)
        {
            throw new ArgumentNullException(nameof(_appointmentRule));
        }
        // Set through fields so loading does not mark the dialog as modified.
        _startTime = _appointmentRule.startTime;
        _endTime = appointmentRule.endTime;
        _firstDay = firstDay;
    }
    public override string Title => Resources.AppointmentChangeTime;

    public TimeSpan StartTime
    {
        get => _startTime;
        set
        {
            if (_startTime == value)
            {
                return;
            }


            // Duration is read before the new start is stored so the lesson keeps its length;
            // 9:00-10:30 moved to 11:00 becomes 11:00-12:30.
            var duration = EndTime - StartTime;
            SetProperty(ref _startTime, value);

            // A zero-length lesson does not carry its duration; the clamp below handles it.
            if (duration > TimeSpan.FromSeconds(0))
            {
                EndTime = StartTime + duration;
            }

            // Keeps end from falling before start; EndTime's setter does not loop back since start
            // is no longer past end.
            if (_endTime<_startTime)
            {
                EndTime = StartTime;
            }
            _isModified = true;
            PrimaryButtonRaiseCanExecuteChanged();
        }
    }

    public TimeSpan EndTime
    {
        get => _endTime;
        set
        {
            if (_endTime == value)
            {
                return;
            }

            SetProperty(ref _endTime, value);

            // Pulling start back to end keeps the range non-negative; StartTime then keeps a zero
            // duration.
            if (_endTime < _startTime)
            {
                StartTime = EndTime;
            }
            _isModified = true;
            PrimaryButtonRaiseCanExecuteChanged();
        }
    }

    public override string PrimaryButtonText => Resources.Move;
    protected override bool CanPrimaryButtonExecute()
    {
        // Disabled until something was edited and whenever end precedes start.
        return _isModified && _endTime >= _startTime;
    }
    protected override void PrimaryButtonCommandExecute()
    {
        _commandService.ChangeAppointmentsTime(_appointmentRule.id, _startTime, _endTime, _firstDay);
        Messenger.Send(new UpdateScheduleMessage());
    }
}
