using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// Agenda entry wrapping one appointment; call Init before use.
    /// </summary>
    public class AgendaItemAppointmentViewModel : AgendaItemViewModel
    {
        private readonly ScheduleViewModel _schedule;
        private readonly AgendaMenuItemsCreator _agendaMenuItemsCreator;

        public AgendaItemAppointmentViewModel(ScheduleViewModel schedule, AgendaMenuItemsCreator agendaMenuItemsCreator)
        {
            _schedule = schedule;
            _agendaMenuItemsCreator = agendaMenuItemsCreator;
        }

        public void Init(AppointmentViewModel appointment)
        {
            Appointment = appointment;
        }

        public AppointmentViewModel Appointment { get; private set; }
        /// <summary>
        /// Rebuilt on every read, so the menu reflects the appointment's current state.
        /// </summary>
        public List<MenuItemViewModel> MenuItems => _agendaMenuItemsCreator.GetMenuItems(Appointment);

        public bool HasGrades => Appointment.HasGrades;
        public RelayCommand ShowAppointmentGradingCommand => Appointment.ShowAppointmentGradingCommand;

    }
}
