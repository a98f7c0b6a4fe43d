using Avalonia.Controls;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class CoursePlanningView : UserControl
{
    public CoursePlanningView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The course reads its lessons once; added or changed lessons reload them (CourseAppointmentsChangedMessage).
    /// </summary>
    protected override async void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is CourseViewModel course && course.AgendaAppointments is null)
        {
            await course.LoadAgendaAppointments();
        }
    }
}
