using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class LessonRemarksView : UserControl
{
    public LessonRemarksView()
    {
        InitializeComponent();
    }
}
