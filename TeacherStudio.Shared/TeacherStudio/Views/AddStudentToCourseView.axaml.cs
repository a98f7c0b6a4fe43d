using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddStudentToCourseView : UserControl
{
    public AddStudentToCourseView()
    {
        InitializeComponent();
    }
}
