using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class EditAttendanceView : UserControl
{
    public EditAttendanceView()
    {
        InitializeComponent();
    }
}
