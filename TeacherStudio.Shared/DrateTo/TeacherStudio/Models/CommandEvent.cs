namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Base of the change commands that are stored as Events (JSON, under the full class name) and
/// applied to the database.
/// </summary>
public abstract class CommandEvent
{
}
