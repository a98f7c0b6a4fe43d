using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChangeLessonPlanQuickView : UserControl
{
    public ChangeLessonPlanQuickView()
    {
        InitializeComponent();
    }
}
