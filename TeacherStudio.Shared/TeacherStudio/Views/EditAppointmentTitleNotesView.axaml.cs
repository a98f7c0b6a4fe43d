using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class EditAppointmentTitleNotesView : UserControl
{
    public EditAppointmentTitleNotesView()
    {
        InitializeComponent();
    }
}

public class EditAppointmentRuleTitleNotesView : EditAppointmentTitleNotesView;

public class EditAppointmentsTitleNotesView : EditAppointmentTitleNotesView;
