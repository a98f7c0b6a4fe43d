using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using SatialInterfaces.Controls.Calendar;
using TeacherStudio.Controls;
using TeacherStudio.Services;
using TeacherStudio.Views;
using Xunit;
using CalendarMode = DrateTo.TeacherStudio.ViewModels.CalendarMode;

namespace TeacherStudio.Tests;

/// <summary>
/// The dialogs and the page the schedule and the course open: an appointment from the schedule, attendance of a
/// chosen lesson, the attendance legend and the course's print preview, saved.
/// </summary>
[Collection("HOME")]
public class CourseDialogsTests : IDisposable
{
    readonly DataLayerServices _app = new();
    readonly Panel _host = new();
    readonly AvaloniaDialogService _dialogs = new(null, null, null);

    /// <summary>
    /// Dialogs are added as children of _host, which OpenedDialog and ClickPrimary read.
    /// </summary>
    public CourseDialogsTests() => _dialogs.Init(_host, new Border(), new Border());

    public void Dispose() => _app.Dispose();

    ShellStandIns Shell => (ShellStandIns)_app.Get<INavigationService>();

    async Task<(Course, CourseViewModel)> StartCourse()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        await _app.Commands.AddNewStudentToCourse("Anna", "Berg", course);
        // Weekly from 4 to 11 Jan 2027 gives two Monday lessons, 4 and 11 Jan.
        await _app.Commands.AddLessons(course.id, "R101", new(2027, 1, 4), new(2027, 1, 11), new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.EveryWeek, false);
        // The dialog service is passed in, so the course's dialogs land in _host instead of the
        // registered service.
        var courseViewModel = ActivatorUtilities.CreateInstance<CourseViewModel>(_app.Provider, _dialogs);
        courseViewModel.Init(course);
        return (course, courseViewModel);
    }

    /// <summary>
    /// The last child is the dialog opened most recently; its content sits in ContentGrid.
    /// </summary>
    T OpenedDialog<T>() => ((AvaloniaContentDialog)_host.Children.Last()).FindControl<Grid>("ContentGrid").Children.OfType<T>().Single();

    /// <summary>
    /// As the primary button does: its command, then the click that closes the dialog.
    /// </summary>
    void ClickPrimary()
    {
        var dialog = (AvaloniaContentDialog)_host.Children.Last();
        // The command alone does not close the dialog; the click does.
        dialog.PrimaryButtonCommand.Execute(null);
        dialog.FindControl<Button>("PrimaryButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
    }

    [AvaloniaFact]
    public async Task AnAppointmentAddedFromTheScheduleShowsInTheWeek()
    {
        await _app.Start();
        _app.Get<ITeacherStudioSettingsService>().CalendarMode = (int)CalendarMode.Week;
        var schedule = ActivatorUtilities.CreateInstance<ScheduleViewModel>(_app.Provider, _dialogs);
        schedule.AddAppointmentCommand.Execute(null);
        var dialog = OpenedDialog<AddAppointmentView>();
        dialog.GetLogicalDescendants().OfType<TextBox>().First().Text = "Konferenz";
        dialog.GetLogicalDescendants().OfType<CheckBox>().Single().IsChecked = true;
        ClickPrimary();
        // Saving runs asynchronously; awaiting its task makes sure the appointment is stored
        // before the week is read.
        await ((AddAppointmentViewModel)dialog.DataContext).SaveCommand.ExecutionTask!;

        var page = new ScheduleView();
        await page.Init(null);
        var calendar = page.FindControl<ScheduleWeekView>("WeekView").FindControl<CalendarControl>("WeekCalendar");
        var appointment = Assert.Single(calendar.Items.Cast<AppointmentViewModel>());
        // The new appointment begins today at 8:00.
        Assert.Equal((DateTime.Today.AddHours(8), "Konferenz"), (appointment.Begin, appointment.Appointment.descriptionShort));
    }

    [AvaloniaFact]
    public async Task EnterAttendanceOpensTheChosenLessonOfTheCourse()
    {
        var (course, courseViewModel) = await StartCourse();
        courseViewModel.AddAttendanceCommand.Execute(null);
        var lessons = OpenedDialog<AddAttendanceDialogView>().GetLogicalDescendants().OfType<ListBox>().Single();
        // Index 1 is the second lesson, 11 Jan, which matches ordering by firstDay below.
        lessons.SelectedIndex = 1;
        ClickPrimary();

        // The navigation service opens the lesson page (LessonView) for this page name.
        var secondLesson = _app.Data.GetAppointments(course, true).OrderBy(lesson => lesson.firstDay).ElementAt(1);
        // The page name carries the course id and the lesson id joined by three underscores.
        Assert.Equal($"Views.CourseDetailView {course.id}___{secondLesson.id}", Assert.Single(Shell.Pages));
    }

    [AvaloniaFact]
    public async Task TheLegendListsTheAttendanceAndTheVisibleRemarkStatuses()
    {
        var (_, courseViewModel) = await StartCourse();
        _app.Data.InsertObject(new RemarkStatus { title = "Mitarbeit", icon = "star", showInAttendance = true });
        // This status is not shown in attendance, so only "Mitarbeit" may reach the legend.
        _app.Data.InsertObject(new RemarkStatus { title = "Schwätzt", showInAttendance = false });
        courseViewModel.ShowAttendanceLegendCommand.Execute(null);

        var legend = OpenedDialog<AttendanceLegendView>();
        // Five attendance statuses are listed.
        Assert.Equal(5, legend.FindControl<ItemsControl>("AttendanceStatuses").ItemsSource!.Cast<AttendanceStatusViewModel>().Count());
        var remark = Assert.Single(legend.FindControl<ItemsControl>("RemarkStatuses").ItemsSource!.Cast<StudentRemarkStatusAggregate>());
        // The icon name is turned into the glyph character the view shows, not into text.
        Assert.Equal(("Mitarbeit", "\ue1ce"), (remark.RemarkStatus.title, remark.Icon));
    }

    [AvaloniaFact]
    public async Task ThePrintPreviewSavesTheCourseDocument()
    {
        var (_, courseViewModel) = await StartCourse();
        courseViewModel.ShowPrintPreviewCommand.Execute(null);
        // Opening the preview is not awaited; polls up to 100 × 20 ms for the page.
        for (var tries = 0; tries < 100 && Shell.Pages.Count == 0; tries++)
            await Task.Delay(20);
        var page = Assert.Single(Shell.Pages);
        Assert.StartsWith("Views.CoursePrintPreviewView ", page);

        var preview = new CoursePrintPreviewView();
        // The page name without its prefix is the parameter the view's Init takes.
        await preview.Init(page["Views.CoursePrintPreviewView ".Length..]);
        // The picker is replaced so Save writes into the local folder without showing a dialog.
        Shell.SavePicker = new FolderSavePicker(await _app.Storage.GetLocalFolder());
        await preview.Save();
        // The file is named after today's date as yyyyMMdd, an underscore and the course title.
        var document = await File.ReadAllTextAsync(Path.Combine(_app.Storage.Path, DateTime.Today.ToString("yyyyMMdd") + "_Mathe 7b.html"));
        Assert.Contains("\"name\":\"Anna Berg\"", document);
        // The course data, including the second lesson at 11 Jan 8:00, must have replaced the
        // placeholder.
        Assert.Contains("\"startsat\":\"2027-01-11T08:00:00\"", document);
        Assert.DoesNotContain("{coursedata:placeholder}", document);
    }

    /// <summary>
    /// Saves under the suggested name in a folder, as if the user had accepted it.
    /// </summary>
    class FolderSavePicker(IStorageFolderWrapper folder) : IFileSavePicker
    {
        public IDictionary<string, IList<string>> FileTypeChoices { get; } = new Dictionary<string, IList<string>>();
        public string DefaultFileExtension { get; set; }
        public string SuggestedFileName { get; set; }
        public string SettingsIdentifier { get; set; }
        /// <summary>
        /// ReplaceExisting lets a repeated save overwrite the earlier file.
        /// </summary>
        public async Task<IStorageFileWrapper> PickSaveFileAsync() => await folder.CreateFileAsync(SuggestedFileName, CreationCollisionOption.ReplaceExisting);
    }
}
