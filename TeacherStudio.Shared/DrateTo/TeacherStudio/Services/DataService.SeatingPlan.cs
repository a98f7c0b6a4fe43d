using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

public partial class DataService : IDataService
{
    public List<Seat> GetSeats(Course course)
    {
        // Returns the seats of every membership in the course. The join filters by course, not by
        // a single membership.
        return _connection.Query<Seat>("SELECT Seat.* FROM Seat JOIN CourseMembership ON CourseMembership.id = Seat.courseMembershipFK WHERE CourseMembership.courseFK = ?", course.id);
    }
}
