using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChangeAppointmentsDayView : UserControl
{
    public ChangeAppointmentsDayView()
    {
        InitializeComponent();
    }
}

public class ChangeAppointmentRuleDayView : ChangeAppointmentsDayView;
