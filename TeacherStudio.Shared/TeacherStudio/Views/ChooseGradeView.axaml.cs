using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChooseGradeView : UserControl
{
    public ChooseGradeView()
    {
        InitializeComponent();
    }
}
