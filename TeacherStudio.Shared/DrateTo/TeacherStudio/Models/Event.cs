namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A stored CommandEvent: type is its full class name, content its JSON.
/// </summary>
public class Event : Model
{
    public string guid { get; set; }
    public string type { get; set; }
    public string content { get; set; }
    public DateTime createdAt { get; set; }
    public string hash { get; set; }
}
