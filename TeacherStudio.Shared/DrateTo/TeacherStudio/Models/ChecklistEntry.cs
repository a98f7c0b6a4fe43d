namespace DrateTo.TeacherStudio.Models;

public class ChecklistEntry : Model
{
    public int checklistFK { get; set; }

    /// <summary>
    /// The entry text, or a JSON object when it starts with "{".
    /// </summary>
    public string remark { get; set; }
}
