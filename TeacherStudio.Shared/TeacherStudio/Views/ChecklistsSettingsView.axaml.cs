using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChecklistsSettingsView : UserControl
{
    public ChecklistsSettingsView()
    {
        InitializeComponent();
    }
}
