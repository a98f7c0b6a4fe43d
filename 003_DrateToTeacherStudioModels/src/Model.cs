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
}
