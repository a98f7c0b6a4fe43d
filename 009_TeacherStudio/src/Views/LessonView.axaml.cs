using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// One lesson of a course; the parameter is "Views.CourseDetailView___courseId___appointmentId".
/// </summary>
public partial class LessonView : UserControl, IPage
{
    public LessonView()
    {
        InitializeComponent();
    }

    public async Task Init(object parameter)
    {
        var courseAppointment = IoC.GetService<CourseAppointmentViewModel>();
        courseAppointment.Init((string)parameter);
        DataContext = courseAppointment;
        await courseAppointment.LoadItems();
        foreach (var facette in courseAppointment.Facettes)
        {
            await facette.LoadAsync();
        }
    }
}
