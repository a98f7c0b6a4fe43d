using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class CheckLoginPasswordView : UserControl
{
    public CheckLoginPasswordView()
    {
        InitializeComponent();
    }
}
