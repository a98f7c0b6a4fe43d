using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class DebugView : UserControl
{
    public DebugView()
    {
        InitializeComponent();
    }
}
