using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddGradeAtDateDialogView : UserControl
{
    public AddGradeAtDateDialogView()
    {
        InitializeComponent();
    }
}
