using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using System.Collections.Generic;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.Common;
namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that moves the series lessons from a given day on to another weekday, passing firstDay
/// with the new weekday.
/// </summary>
public class ChangeAppointmentsDayViewModel(ICommandService commandService)
    : ContentDialogViewModelBase
{
    private AppointmentRule _appointmentRule;
    private readonly ICommandService _commandService = commandService;
    private List<DayOfWeek>? _weekdays;
    private DayOfWeek _selectedDayOfWeek;
    private DateTime _firstDay;

    public void Init(AppointmentRule appointmentRule, DateTime firstDay)
    {
        _appointmentRule = appointmentRule;
        if (_appointmentRule == null)
        {
            throw new ArgumentNullException(nameof(_appointmentRule));
        }
        // The preselected weekday comes from the series' own first day, not from the firstDay
        // argument.
        _selectedDayOfWeek = _appointmentRule.firstDay.DayOfWeek;
        _firstDay = firstDay;
    }
    public override string Title => Resources.AppointmentChangeDay;
    public override string PrimaryButtonText => Resources.Move;
    /// <summary>
    /// Built once on first access and reused, so the bound list keeps the same instance.
    /// </summary>
    public List<DayOfWeek> Weekdays => _weekdays ??= EnumExtensions.AsList<DayOfWeek>();
    public DayOfWeek SelectedDayOfWeek { get => _selectedDayOfWeek; set => SetProperty(ref _selectedDayOfWeek, value); }

    protected override void PrimaryButtonCommandExecute()
    {
        // firstDay is sent as given, time part included, unlike the single-lesson dialog which
        // sends only the date.
        _commandService.ChangeAppointmentsDay(_appointmentRule.id, _selectedDayOfWeek, _firstDay);
        Messenger.Send(new UpdateScheduleMessage());
    }
}
