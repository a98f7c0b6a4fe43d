using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddAttendanceDialogView : UserControl
{
    public AddAttendanceDialogView()
    {
        InitializeComponent();
    }
}
