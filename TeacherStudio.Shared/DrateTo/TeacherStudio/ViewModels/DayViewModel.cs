using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.Common;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One day of the schedule and agenda; call Init with the day before use.
/// </summary>
public class DayViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory) : ObservableObject
{
    private readonly IDataService _dataService = dataService;
    private readonly IRequestScopeFactory _requestScopeFactory = requestScopeFactory;

    public void Init(DateTime date)
    {
        Date = date.Date;
    }

    public DateTime Date { get; private set; }

    public string DisplayDateHeader => Date.DayOfWeekToString(false) + ", " + Date.ToDayString(false);

    /// <summary>
    /// The appointments of this day in order of their start, each as a new view model.
    /// </summary>
    public Task<List<AppointmentViewModel>> GetAppointments() => Task.Run(() =>
        _dataService.GetCourseAppointmentAppointmentRules(new List<DateTime> { Date })
            .OrderBy(aggregate => aggregate.Appointment.FirstDayWithTime)
            .Select(aggregate => _requestScopeFactory.CreateAppointment(aggregate.Course, aggregate.Appointment, aggregate.AppointmentRule, aggregate.IsCloudAppointment))
            .ToList());
}
