using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddGradingKeyView : UserControl
{
    public AddGradingKeyView()
    {
        InitializeComponent();
    }
}
