using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddLessonView : UserControl
{
    public AddLessonView()
    {
        InitializeComponent();
    }
}
