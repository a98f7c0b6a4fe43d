using SQLite;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Base of every table row; the table is named after the class.
/// </summary>
public abstract class Model
{
    [PrimaryKey, AutoIncrement]
    public int id { get; set; }

    /// <summary>
    /// True until the row has been inserted and got its id.
    /// </summary>
    [Ignore]
    public bool IsNew => id == 0;

    /// <summary>
    /// Whether the row may be written to or read from a sync file; args gets the reason when not.
    /// A row that is not valid but fixable is skipped on import instead of stopping it.
    /// </summary>
    public virtual (bool isValid, bool fixable) IsValid(ref string args) => (true, false);

    /// <summary>
    /// Position of the row's table in the import order: tables others refer to come first.
    /// </summary>
    public int GetUpdateOrder() => ModelExtensions.GetUpdateOrder(GetType());
}
