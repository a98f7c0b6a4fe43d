using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class OptionsView : UserControl
{
    public OptionsView()
    {
        InitializeComponent();
    }
}
