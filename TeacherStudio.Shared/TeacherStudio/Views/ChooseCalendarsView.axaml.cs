using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChooseCalendarsView : UserControl
{
    public ChooseCalendarsView()
    {
        InitializeComponent();
    }
}
