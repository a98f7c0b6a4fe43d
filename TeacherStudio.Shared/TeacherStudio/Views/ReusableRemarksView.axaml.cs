using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ReusableRemarksView : UserControl
{
    public ReusableRemarksView()
    {
        // Only loads the controls declared in this view's markup.
        InitializeComponent();
    }
}
