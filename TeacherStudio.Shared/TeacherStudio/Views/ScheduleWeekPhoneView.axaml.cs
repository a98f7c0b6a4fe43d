/*
 * Code-behind for a user control whose content comes from its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class ScheduleWeekPhoneView : UserControl
{
    public ScheduleWeekPhoneView()
    {
        // Builds the controls declared in the XAML; without this call the view stays empty.
        InitializeComponent();
    }
}
