using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class DeleteCourseView : UserControl
{
    public DeleteCourseView()
    {
        InitializeComponent();
    }
}
