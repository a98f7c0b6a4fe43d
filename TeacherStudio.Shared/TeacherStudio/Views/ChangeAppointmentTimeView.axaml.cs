using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChangeAppointmentTimeView : UserControl
{
    public ChangeAppointmentTimeView()
    {
        InitializeComponent();
    }
}

public class ChangeAppointmentRuleTimeView : ChangeAppointmentTimeView;

public class ChangeAppointmentsTimeView : ChangeAppointmentTimeView;
