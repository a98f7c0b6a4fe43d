using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Lessons of one day shown under a header.
/// </summary>
public class AppointmentsDayGroup : ObservableCollection<AppointmentViewModel>
{
    public string Name { get; private set; }
    public AppointmentsDayGroup(IEnumerable<AppointmentViewModel> appointments, DayViewModel day) : base(appointments)
    {
        Day = day;

        // A null day gives a null header instead of throwing.
        Name = Day?.DisplayDateHeader;

    }
    public DayViewModel Day { get; private set; }

}
