using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog that cancels, or accepts again, every appointment from the first to the last day; call
/// Init before display.
/// </summary>
public partial class AcceptCancelDaysViewModel(ICommandService commandService) : ObservableRecipient
{
    private readonly ICommandService _commandService = commandService;

    [ObservableProperty]
    private DateTime _firstDay;

    [ObservableProperty]
    private DateTime _lastDay;

    [ObservableProperty]
    private string _reason;

    public void Init(DateTime date, bool cancel)
    {
        // Init sets a one-day range on the given date. IsCancel keeps its value until the next
        // Init.
        IsCancel = cancel;
        FirstDay = date.Date;
        LastDay = date.Date;
    }

    public bool IsCancel { get; private set; }
    /// <summary>
    /// Description raises no change notification when IsCancel changes, so Init has to run before
    /// it is bound.
    /// </summary>
    public string Description => IsCancel ? Resources.CancelDaysDescription : Resources.AcceptDaysDescription;

    [RelayCommand]
    private async Task ConfirmCancelDays()
    {
        if (IsCancel)
            await _commandService.CancelDays(FirstDay, LastDay, Reason);
        else
            await _commandService.AcceptDays(FirstDay, LastDay);
        // Sent only after the command completes; if it throws, the schedule is not told to
        // refresh.
        Messenger.Send(new UpdateScheduleMessage());
    }
}
