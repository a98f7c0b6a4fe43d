using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

public partial class ImportStudentsView : UserControl, IPage
{
    public ImportStudentsView()
    {
        InitializeComponent();
    }

    public Task Init(object parameter)
    {
        DataContext = IoC.GetService<SettingsViewModel>().ImportStudentsSettings;
        return Task.CompletedTask;
    }
}
