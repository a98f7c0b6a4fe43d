using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddChecklistView : UserControl
{
    public AddChecklistView()
    {
        InitializeComponent();
    }
}
