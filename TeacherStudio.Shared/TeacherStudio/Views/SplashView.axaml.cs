using Avalonia.Controls;

namespace TeacherStudio.Views;

/// <summary>
/// The root view on single-view platforms, where it holds the shell that the desktop window holds.
/// </summary>
public partial class SplashView : UserControl
{
    public SplashView()
    {
        InitializeComponent();
    }
}
