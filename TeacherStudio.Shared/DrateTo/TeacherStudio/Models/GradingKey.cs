namespace DrateTo.TeacherStudio.Models;

public class GradingKey : Model
{
    /// <summary>
    /// Keys belong to one course; CopyGradingKeys carries them over to another.
    /// </summary>
    public int courseFK { get; set; }
    public string name { get; set; }
    public int? maxPoints { get; set; }
    public bool usePercent { get; set; }
}
