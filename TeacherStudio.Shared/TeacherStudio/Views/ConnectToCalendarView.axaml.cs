using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ConnectToCalendarView : UserControl
{
    public ConnectToCalendarView()
    {
        InitializeComponent();
    }
}
