using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class ChangeAppointmentLocationView : UserControl
{
    public ChangeAppointmentLocationView()
    {
        InitializeComponent();
    }
}

public class ChangeAppointmentRuleLocationView : ChangeAppointmentLocationView;

public class ChangeAppointmentsLocationView : ChangeAppointmentLocationView;
