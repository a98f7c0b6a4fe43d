using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChooseOneNotePageView : UserControl
{
    public ChooseOneNotePageView()
    {
        InitializeComponent();
    }
}
