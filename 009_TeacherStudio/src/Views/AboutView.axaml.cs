using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AboutView : UserControl
{
    public AboutView()
    {
        InitializeComponent();
    }
}
