using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class DeleteAppointmentView : UserControl
{
    public DeleteAppointmentView()
    {
        InitializeComponent();
    }
}

public class DeleteAppointmentRuleView : DeleteAppointmentView;

public class DeleteAppointmentsView : DeleteAppointmentView;
