namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A node of a course's grading tree: the root has courseFK set, every other node its parent in
/// gradingcriteriaFK.
/// </summary>
public class GradingCriteria : Model
{
    public int? courseFK { get; set; }
    public int? gradingcriteriaFK { get; set; }
    public string gradingsystemFK { get; set; }
    public bool isCategory { get; set; }
    public int weight { get; set; }
    public string title { get; set; }
    public string description { get; set; }
    public int? gradingKeyFk { get; set; }
    public int? gradingKeyMaxPoints { get; set; }
}
