using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AcceptCancelDaysView : UserControl
{
    public AcceptCancelDaysView()
    {
        InitializeComponent();
    }
}
