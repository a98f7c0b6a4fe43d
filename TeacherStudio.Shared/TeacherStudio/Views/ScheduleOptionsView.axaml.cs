using Avalonia.Controls;
using Avalonia.Interactivity;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

/// <summary>
/// The holiday choice; the schedule opens it with no view model, so it takes the options' own.
/// </summary>
public partial class ScheduleOptionsView : UserControl
{
    public ScheduleOptionsView()
    {
        InitializeComponent();
        DataContext = IoC.GetService<OptionsSettingsViewModel>();
    }

    protected override async void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        var options = (OptionsSettingsViewModel)DataContext!;
        await options.LoadHolidays();
        options.SetInitialSelectedHoliday();
    }
}
