using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChooseTermView : UserControl
{
    public ChooseTermView()
    {
        InitializeComponent();
    }
}
