using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Messages;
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
        // The OneNote sign-in comes back from the browser while the lesson is open.
        WeakReferenceMessenger.Default.Register<ContinueOneNoteLoginMessage>(this, async (r, m) => await ((CourseAppointmentViewModel)DataContext!).Planning.ContinueBrowserLogin(m.Uri));
        WeakReferenceMessenger.Default.Register<UpdateOneNotePreviewMessage>(this, (r, m) => Dispatcher.UIThread.Post(() => ShowOneNotePage(m.AppointmentId)));
        WeakReferenceMessenger.Default.Register<ClearOneNotePreviewMessage>(this, (r, m) => Dispatcher.UIThread.Post(() => OneNoteContent.Html = string.Empty));
        if (DataContext is CourseAppointmentViewModel { Planning: not null } courseAppointment)
        {
            ShowOneNotePage(courseAppointment.Planning.Appointment.id);
        }
    }

    // The planning's page content and attachments, once it has loaded them for its lesson.
    private void ShowOneNotePage(int appointmentId)
    {
        var planning = (DataContext as CourseAppointmentViewModel)?.Planning;
        if (planning != null && planning.Appointment.id == appointmentId)
        {
            OneNoteContent.Html = planning.PreviewHtml;
            OneNoteFilesList.ItemsSource = planning.HasOneNoteFiles ? planning.OneNoteFiles : null;
        }
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
