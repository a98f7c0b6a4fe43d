using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public partial interface IDataService
{
    /// <summary>
    /// The seats of the course's members, placed or not.
    /// </summary>
    List<Seat> GetSeats(Course course);
}
