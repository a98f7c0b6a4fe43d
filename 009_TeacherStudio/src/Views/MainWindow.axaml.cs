using Avalonia.Controls;

namespace TeacherStudio.Views;

/// <summary>
/// The desktop window; it holds the shell.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
