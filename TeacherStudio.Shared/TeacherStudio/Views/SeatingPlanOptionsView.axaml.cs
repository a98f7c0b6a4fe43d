using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

/// <summary>
/// The seating plan options; the course and the lesson open it with no view model, so it takes the options' own.
/// </summary>
public partial class SeatingPlanOptionsView : UserControl
{
    public SeatingPlanOptionsView()
    {
        InitializeComponent();
        DataContext = IoC.GetService<OptionsSettingsViewModel>();
    }
}
