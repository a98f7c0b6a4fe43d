using Avalonia.Controls;
using Avalonia.Metadata;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

// The views use each other by plain name (<OptionsView /> in SettingsViewPortrait).
[assembly: XmlnsDefinition("https://github.com/avaloniaui", "TeacherStudio.Views")]

namespace TeacherStudio.Views;

/// <summary>
/// The settings page ("Views.SettingsView"); each tab binds its section of the SettingsViewModel.
/// </summary>
public partial class SettingsView : UserControl, IPage
{
    public SettingsView()
    {
        InitializeComponent();
    }

    public Task Init(object parameter)
    {
        DataContext = IoC.GetService<SettingsViewModel>();
        return Task.CompletedTask;
    }
}
