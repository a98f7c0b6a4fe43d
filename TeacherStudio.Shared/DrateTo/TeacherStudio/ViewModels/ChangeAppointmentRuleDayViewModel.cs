using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System;
using System.Collections.Generic;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.Common;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that moves a whole series to another weekday. Init must run before the primary button is
/// used.
/// </summary>
public class ChangeAppointmentRuleDayViewModel(ICommandService commandService)
    : ContentDialogViewModelBase
{
    private AppointmentRule _appointmentRule;
    private readonly ICommandService _commandService = commandService;
    private List<DayOfWeek>? _weekdays;
    private DayOfWeek _selectedDayOfWeek;

    public void Init(AppointmentRule appointmentRule)
    {
        _appointmentRule = appointmentRule;
        if (_appointmentRule == null)
        {
            throw new ArgumentNullException(nameof(_appointmentRule));
        }
        // Preselects the weekday of the series' first day.
        _selectedDayOfWeek = _appointmentRule.firstDay.DayOfWeek;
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
        _commandService.ChangeAppointmentRuleDay(_appointmentRule.id, _selectedDayOfWeek);
        Messenger.Send(new UpdateScheduleMessage());
    }
}
