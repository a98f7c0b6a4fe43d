namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A table that a new database gets filled with fixed rows.
/// </summary>
public interface IValueEntity
{
    dynamic[] Values { get; }
}
