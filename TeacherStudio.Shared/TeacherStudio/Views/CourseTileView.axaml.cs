using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class CourseTileView : UserControl
{
    public CourseTileView()
    {
        InitializeComponent();
    }
}
