/*
 * Avalonia user control whose code-behind only loads its XAML-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace TeacherStudio.Views;

public partial class LegacyCoursesView : UserControl
{
    public LegacyCoursesView()
    {
        // Builds the controls declared in the matching XAML markup.
        InitializeComponent();
    }
}
