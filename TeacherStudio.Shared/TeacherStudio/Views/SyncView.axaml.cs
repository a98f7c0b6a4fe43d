using Avalonia.Controls;
using Avalonia.Interactivity;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class SyncView : UserControl
{
    public SyncView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The import button opens the students import page by its registered name.
    /// </summary>
    private void ImportStudents_Click(object? sender, RoutedEventArgs e)
        => IoC.GetService<INavigationService>().NavigateTo(ViewConstants.ImportStudentsView);
}
