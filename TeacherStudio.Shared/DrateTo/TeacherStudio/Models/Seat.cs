namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Where a member sits in the course's seating plan; no column or row means not placed.
/// </summary>
public class Seat : Model
{
    public int courseMembershipFK { get; set; }
    public int? column { get; set; }
    public int? row { get; set; }
}
