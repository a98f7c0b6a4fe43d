using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// View model for the add-appointment dialog (an appointment without a course); call Init before
/// binding. Without a time set it lasts the whole day.
/// </summary>
public partial class AddAppointmentViewModel(ICommandService commandService) : ObservableRecipient
{
    private readonly ICommandService _commandService = commandService;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _title;

    [ObservableProperty]
    private string _location;

    [ObservableProperty]
    private DateTime _startsAt;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private DateTime _lastDay;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private TimeSpan _startsAtTime;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private TimeSpan _endsAtTime;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _hasTime;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLastDayVisible))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private AppointmentRuleRepetitionEnum _selectedFrequency;

    public void Init(DateTime date)
    {
        StartsAt = date.Date;
        // The last day defaults to six months after the start, for example 10 March gives 10
        // September.
        LastDay = date.Date.AddMonths(6);
        // The 8:00 to 9:00 preset is used only once HasTime is true.
        StartsAtTime = new TimeSpan(8, 0, 0);
        EndsAtTime = new TimeSpan(9, 0, 0);
        SelectedFrequency = AppointmentRuleRepetitionEnum.Once;
    }

    public bool IsLastDayVisible => SelectedFrequency.IsRepeating();

    /// <summary>
    /// WeeklyBlocker and OneDay are not offered, as for lessons.
    /// </summary>
    public IEnumerable<AppointmentRuleRepetitionEnum> Repetitions =>
        Enum.GetValues<AppointmentRuleRepetitionEnum>()
            .Where(frequency => frequency != AppointmentRuleRepetitionEnum.Unknown && frequency != AppointmentRuleRepetitionEnum.WeeklyBlocker && frequency != AppointmentRuleRepetitionEnum.OneDay)
            .ToArray();

    [RelayCommand]
    private void SetTime() => HasTime = true;

    /// <summary>
    /// The title must not be blank. The end time must be strictly later than the start, but only
    /// when a time is set. The last day may equal the start, and is checked only for repeating
    /// frequencies.
    /// </summary>
    private bool CanSave() => !string.IsNullOrWhiteSpace(Title) && (!HasTime || StartsAtTime < EndsAtTime) && (!IsLastDayVisible || LastDay >= StartsAt);

    [RelayCommand(CanExecute = nameof(CanSave))]
    private async Task Save()
    {
        // A non-repeating appointment uses StartsAt as its last day. Without a time both times are
        // TimeSpan.Zero, which marks a whole-day appointment.
        await _commandService.AddAppointments(Title, Location, StartsAt, IsLastDayVisible ? LastDay : StartsAt,
            HasTime ? StartsAtTime : TimeSpan.Zero, HasTime ? EndsAtTime : TimeSpan.Zero, SelectedFrequency);
        Messenger.Send(new CloseDialogMessage(this));
        Messenger.Send(new UpdateScheduleMessage());
    }
}
