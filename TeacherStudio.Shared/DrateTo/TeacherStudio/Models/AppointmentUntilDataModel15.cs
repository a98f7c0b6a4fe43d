using SQLite;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// An Appointment row or sync record of data model 15 or older: one start and end moment
/// instead of days and times.
/// </summary>
[Table("Appointment")]
public class AppointmentUntilDataModel15 : Appointment
{
    public DateTime startsAt { get; set; }
    public DateTime endsAt { get; set; }
}

/// <summary>
/// A sync record of data model 11 or older.
/// </summary>
[Table("Appointment")]
public class AppointmentUntilDataModel11 : AppointmentUntilDataModel15
{
}

/// <summary>
/// A sync record of data model 10 or older.
/// </summary>
[Table("Appointment")]
public class AppointmentUntilDataModel10 : AppointmentUntilDataModel15
{
}
