using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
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

    /// <summary>
    /// The seating plan may have been edited meanwhile.
    /// </summary>
    public async Task Reinit()
    {
        if (DataContext is CourseAppointmentViewModel courseAppointment)
        {
            await courseAppointment.Attendances.UpdateAsync();
            await courseAppointment.Grading.UpdateAsync();
        }
    }

    // The seats take the templates the seating plan options name.
    private void UseSeatingPlanTemplates()
    {
        var options = IoC.GetService<OptionsSettingsViewModel>();
        Resources["AttendanceSeatTemplate"] = Resources[options.SeatingPlanAttendanceDataTemplate];
        Resources["GradingSeatTemplate"] = Resources[options.SeatingPlanGradingDataTemplate];
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        UseSeatingPlanTemplates();
        WeakReferenceMessenger.Default.Register<SeatingPlanOptionsChangedMessage>(this, (r, m) => UseSeatingPlanTemplates());
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
