/*
 * Avalonia user control whose content comes entirely from its paired XAML markup.
 */
using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class SettingsViewPortrait : UserControl
{
    public SettingsViewPortrait()
    {
        // Loads the XAML so its controls exist once construction ends.
        this.InitializeComponent();
    }
}
