using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddGradeDialogView : UserControl
{
    public AddGradeDialogView()
    {
        InitializeComponent();
    }
}
