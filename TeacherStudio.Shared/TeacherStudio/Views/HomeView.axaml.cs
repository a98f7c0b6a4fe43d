using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// The first page, never popped: the agenda of the schedule.
/// </summary>
public partial class HomeView : UserControl, IPage
{
    public HomeView()
    {
        InitializeComponent();
    }

    public async Task Init(object parameter)
    {
        var schedule = IoC.GetService<ScheduleViewModel>();
        DataContext = schedule;
        await schedule.LoadAgendaDays();
        await schedule.CheckForHolidays();
    }
}
