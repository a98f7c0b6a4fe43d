using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog flows that several view models start.
/// </summary>
public static partial class Commands
{
    public static async Task AddAppointmentCommand(INavigationService navigationService, IRequestScopeFactory requestScopeFactory,
        IContentDialogService contentDialogService, CalendarMode calendarMode, DateTime currentDate)
    {
        var viewModel = requestScopeFactory.CreateAddAppointment(GetInitialDateForDialog(navigationService, calendarMode, currentDate));
        await contentDialogService.ShowAsync(viewModel, Resources.AddAppointment, "AddAppointmentTemplate", Resources.Add, viewModel.SaveCommand, Resources.Cancel);
    }

    public static async Task AddLessonCommand(INavigationService navigationService, IRequestScopeFactory requestScopeFactory,
        IContentDialogService contentDialogService, CalendarMode calendarMode, DateTime currentDate, Course? course = null)
    {
        var viewModel = requestScopeFactory.CreateAddLesson(course, GetInitialDateForDialog(navigationService, calendarMode, currentDate));
        await contentDialogService.ShowAsync(viewModel, Resources.AddLesson, "AddLessonTemplate", Resources.Add, viewModel.SaveCommand, Resources.Cancel);
    }

    /// <summary>
    /// In the schedule's day mode the dialog starts on the day shown, in a week mode on today when
    /// the week shown holds it, else on the week's first day; elsewhere on today.
    /// </summary>
    public static DateTime GetInitialDateForDialog(INavigationService navigationService, CalendarMode calendarMode, DateTime currentDate)
    {
        if (calendarMode == CalendarMode.Nav || !navigationService.IsCurrentPage("Views.ScheduleView"))
            return DateTime.Today;
        if (calendarMode != CalendarMode.Day && DateTime.Today >= currentDate.Date && DateTime.Today < currentDate.Date.AddDays(7))
            return DateTime.Today;
        return currentDate.Date;
    }
}
