using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class EditStudentNameView : UserControl
{
    public EditStudentNameView()
    {
        InitializeComponent();
    }
}
