namespace DrateTo.TeacherStudio.Models;

public static class ModelExtensions
{
    // Tables in the order rows can be inserted: every table after the tables it refers to.
    private static readonly Type[] _modelTypes =
    [
        typeof(Metadata), typeof(License), typeof(Event), typeof(Holiday), typeof(RemarkStatus),
        typeof(Student), typeof(Contact), typeof(Course), typeof(CourseAncestry), typeof(CourseMembership),
        typeof(Seat), typeof(GradingKey), typeof(AppointmentRule), typeof(Appointment), typeof(Attendance),
        typeof(AttendanceRemark), typeof(GradingCriteria), typeof(GradingRecord), typeof(Checklist),
        typeof(ChecklistEntry),
    ];

    /// <summary>
    /// The entity types stored in the database, referring tables first, so rows can be deleted
    /// in this order while foreign keys are on.
    /// </summary>
    public static IEnumerable<Type> GetModelTypes() => _modelTypes.Reverse();

    /// <summary>
    /// An older shape of a table (…UntilDataModelNN) takes the place of the table it derives from.
    /// </summary>
    internal static int GetUpdateOrder(Type type)
    {
        while (type != null && Array.IndexOf(_modelTypes, type) < 0)
        {
            type = type.BaseType;
        }
        return Array.IndexOf(_modelTypes, type);
    }
}
