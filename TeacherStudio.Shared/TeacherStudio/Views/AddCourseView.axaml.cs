using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddCourseView : UserControl
{
    public AddCourseView()
    {
        InitializeComponent();
    }
}
