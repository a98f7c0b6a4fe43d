using Avalonia.Controls;
using Avalonia.Interactivity;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// The search page (MessengerTokens.Search); a course or lesson opens through its own command, a
/// student through the navigation service as the students list does.
/// </summary>
public partial class SearchView : UserControl, IPage
{
    public SearchView()
    {
        InitializeComponent();
    }

    public Task Init(object parameter)
    {
        DataContext = IoC.GetService<SearchViewModel>();
        return Task.CompletedTask;
    }

    private void Student_Click(object? sender, RoutedEventArgs e)
    {
        IoC.GetService<INavigationService>().NavigateToStudent(null, ((StudentViewModel)((Button)sender!).DataContext!).Student);
    }
}
