using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Picks a lesson of the course and opens it, where the attendance is entered.
/// </summary>
public class AddAttendanceDialogViewModel : ObservableObject
{
    private readonly IDataService _dataService;
    private readonly INavigationService _navigationService;

    private Course _course;
    private Appointment _selectedAppointment;
    private RelayCommand _saveCommand;
    private RelayCommand _cancelSaveCommand;

    public AddAttendanceDialogViewModel(IDataService dataService, INavigationService navigationService)
    {
        _dataService = dataService;
        _navigationService = navigationService;
    }

    /// <summary>
    /// The last lesson that has begun by today is preselected.
    /// </summary>
    public void Init(Course course)
    {
        _course = course;
        Appointments = _dataService.GetAppointments(course, true).OrderBy(appointment => appointment.FirstDayWithTime).ToList();
        _selectedAppointment = Appointments.LastOrDefault(appointment => appointment.FirstDayWithTime <= DateTime.Now) ?? Appointments.FirstOrDefault();
    }

    public List<Appointment> Appointments { get; private set; }

    public Appointment SelectedAppointment
    {
        get => _selectedAppointment;
        set => SetProperty(ref _selectedAppointment, value);
    }

    public RelayCommand SaveCommand => _saveCommand ??= new RelayCommand(SaveCommandExecute);

    private void SaveCommandExecute()
    {
        if (_selectedAppointment != null)
        {
            _navigationService.Navigate("Views.CourseDetailView", $"{_course.id}___{_selectedAppointment.id}");
        }
    }

    /// <summary>
    /// Nothing is stored before Save, so cancelling only closes the dialog.
    /// </summary>
    public RelayCommand CancelSaveCommand => _cancelSaveCommand ??= new RelayCommand(() => { });
}
