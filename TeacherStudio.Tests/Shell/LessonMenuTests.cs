using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Controls;
using TeacherStudio.Services;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The lesson menu (agenda and week view) of a lesson in a series, a single lesson and a holiday:
/// every entry runs, and each dialog it opens finds its template (an unknown one would crash the app).
/// </summary>
[Collection("HOME")]
public class LessonMenuTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [AvaloniaFact]
    public async Task EveryEntryOpensADialogWithItsTemplate()
    {
        await _app.Start();
        var course = await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        // Weekly from 30 Mar to 13 Apr 2026 gives three Monday lessons; the next call adds one
        // more on 31 Mar.
        await _app.Commands.AddLessons(course.id, "R101", new(2026, 3, 30), new(2026, 4, 13), new(8, 0, 0), new(8, 45, 0), AppointmentRuleRepetitionEnum.EveryWeek, false);
        await _app.Commands.AddLessons(course.id, "R102", new(2026, 3, 31), new(2026, 3, 31), new(9, 0, 0), new(9, 45, 0), AppointmentRuleRepetitionEnum.Once, false);
        // The Berlin holidays add appointments without a course; the first of them is the third
        // one tried.
        await _app.Commands.ChangeHolidays("Berlin");

        var host = new Panel();
        var dialogs = new AvaloniaDialogService(null, null, null);
        dialogs.Init(host, new Border(), new Border());
        var menu = new AgendaMenuItemsCreator(_app.Get<ScheduleViewModel>());
        var opened = new List<string>();
        foreach (var appointment in new[] { _app.Data.GetAppointments(course, false)[0], _app.Data.GetAppointments(course, false).Last(),
                     _app.Data.GetAppointments().First(appointment => appointment.courseFK == null) })
        {
            var lesson = ActivatorUtilities.CreateInstance<AppointmentViewModel>(_app.Provider, dialogs);
            lesson.Init(null, appointment, null, false);
            // Submenus are flattened, an item without children standing for itself, and only
            // entries that can run are run.
            foreach (var entry in menu.GetMenuItems(lesson).SelectMany(item => item.Items ?? [item]).Where(item => item.Command?.CanExecute(item.CommandParameter) == true))
            {
                var run = Task.CompletedTask;
                // Async commands give a task that is checked for a fault at once, so a failure
                // names the entry.
                if (entry.Command is IAsyncRelayCommand command)
                    run = command.ExecuteAsync(entry.CommandParameter);
                else
                    entry.Command.Execute(entry.CommandParameter);
                Assert.False(run.IsFaulted, $"{entry.Text}: {run.Exception}");
                // A dialog with an empty content grid means no template matched it.
                if (host.Children.LastOrDefault() is AvaloniaContentDialog dialog)
                {
                    opened.Add(dialog.DisplayTitle);
                    Assert.NotEmpty(dialog.FindControl<Grid>("ContentGrid").Children);
                    // The dialog is closed before run is awaited, since the command may be waiting
                    // on it.
                    dialogs.Cancel();
                }
                await run;
            }
        }
        // At least these two dialogs must have been opened by some entry.
        Assert.Contains(DrateTo.TeacherStudio.Localization.Resources.EditLessonPlanQuick, opened);
        Assert.Contains(DrateTo.TeacherStudio.Localization.Resources.AppointmentEdit, opened);
    }
}
