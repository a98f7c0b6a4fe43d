using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class AddAppointmentView : UserControl
{
    public AddAppointmentView()
    {
        InitializeComponent();
    }
}
