namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// Defines the types of data operations for tracking changes during a sync session.
/// </summary>
public enum DataOperationKind
{
    /// <summary>Row was inserted during the session.</summary>
    Insert,
    /// <summary>Row was updated during the session.</summary>
    Update,
    /// <summary>Row was removed during the session.</summary>
    Remove
}
