using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// The schedule page (Views.ScheduleView): the week calendar of ScheduleViewModel, which follows its
/// calendar mode and is read again when appointments change.
/// </summary>
public partial class ScheduleView : UserControl, IPage
{
    public ScheduleView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Called on navigation. The view model comes from IoC, and the calendar is put into its mode
    /// before the page is first shown.
    /// </summary>
    public async Task Init(object parameter)
    {
        var schedule = IoC.GetService<ScheduleViewModel>();
        DataContext = schedule;
        await WeekView.UpdateCalendarMode(schedule.CalendarMode);
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Registered on load and removed on unload, so a page out of the tree ignores these
        // messages.
        WeakReferenceMessenger.Default.Register<ChangeCalendarModeMessage>(this, async (r, m) => await WeekView.UpdateCalendarMode(m.Mode));
        WeakReferenceMessenger.Default.Register<UpdateScheduleMessage>(this, async (r, m) => await WeekView.UpdateVisibleDates());
        // The handler is attached only if Init has already set the view model.
        if (DataContext is ScheduleViewModel schedule)
        {
            schedule.PropertyChanged += Schedule_PropertyChanged;
        }
    }

    // Signed out of the cloud calendar: its events leave the week.
    private async void Schedule_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only the change to signed out reloads the week; signing in does nothing here.
        if (e.PropertyName == nameof(ScheduleViewModel.IsSignedIn) && sender is ScheduleViewModel { IsSignedIn: false })
        {
            await WeekView.UpdateVisibleDates();
        }
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        WeakReferenceMessenger.Default.UnregisterAll(this);
        if (DataContext is ScheduleViewModel schedule)
        {
            schedule.PropertyChanged -= Schedule_PropertyChanged;
        }
    }
}
