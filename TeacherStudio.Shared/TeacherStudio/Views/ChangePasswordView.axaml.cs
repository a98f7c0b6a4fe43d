using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChangePasswordView : UserControl
{
    public ChangePasswordView()
    {
        InitializeComponent();
    }
}
