using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChangeAppointmentDayView : UserControl
{
    public ChangeAppointmentDayView()
    {
        InitializeComponent();
    }
}
