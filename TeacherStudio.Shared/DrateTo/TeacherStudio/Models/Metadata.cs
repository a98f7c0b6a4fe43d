namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// Name/value facts about the database itself, such as its schema version and its id.
/// </summary>
public class Metadata : Model
{
    public string name { get; set; }
    public string value { get; set; }
}

/// <summary>
/// The header of a sync or backup archive (its "metadata" file); not a table.
/// </summary>
public class MetaData
{
    public int protocolVersion { get; set; }
    public string appVersion { get; set; }
    public int datamodelVersion { get; set; }
    public string deviceName { get; set; }
    public string appName { get; set; }
    public DateTime timestamp { get; set; }
}
