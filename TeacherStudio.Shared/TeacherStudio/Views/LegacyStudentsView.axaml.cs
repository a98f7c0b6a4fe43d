using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// The students page (ViewConstants.Students); Edit opens the selected student in EditStudentView.
/// </summary>
public partial class LegacyStudentsView : UserControl, IPage
{
    public LegacyStudentsView()
    {
        InitializeComponent();
    }

    private StudentsMasterDetailViewModel Students => (StudentsMasterDetailViewModel)DataContext!;

    public async Task Init(object parameter)
    {
        DataContext = IoC.GetService<StudentsMasterDetailViewModel>();
        await Students.LoadItems();
    }

    public Task Reinit() => Students.LoadItems();

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // A row's delete asks the list to reload; a quick rename updates the row.
        WeakReferenceMessenger.Default.Register<ReloadStudentMasterDetailMessage>(this, (r, m) => Students.LoadItems());
        WeakReferenceMessenger.Default.Register<StudentNameChangedMessage>(this, (r, m) => Students.UpdateStudentName(m.Student));
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    private void Search_TextChanged(object? sender, TextChangedEventArgs e) => Students?.Search(SearchBox.Text ?? string.Empty);

    private void Edit_Click(object? sender, RoutedEventArgs e)
    {
        if (Students.SelectedItem != null)
        {
            IoC.GetService<INavigationService>().Navigate(ViewConstants.EditStudent, Students.SelectedItem.Student.id.ToString());
        }
    }

    private void Show_Click(object? sender, RoutedEventArgs e)
    {
        if (Students.SelectedItem != null)
        {
            IoC.GetService<INavigationService>().NavigateToStudent((Students.SelectedFilter as ItemFilterCourseViewModel)?.Course, Students.SelectedItem.Student);
        }
    }
}
