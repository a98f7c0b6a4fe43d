using SQLite;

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

    /// <summary>
    /// Depth in the tree (the root is 0), set by whoever loads the tree.
    /// </summary>
    [Ignore]
    public int Level { get; set; }

    /// <summary>
    /// Takes over the stored values of another copy of the same row.
    /// </summary>
    public void Assign(GradingCriteria other)
    {
        id = other.id;
        courseFK = other.courseFK;
        gradingcriteriaFK = other.gradingcriteriaFK;
        gradingsystemFK = other.gradingsystemFK;
        isCategory = other.isCategory;
        weight = other.weight;
        title = other.title;
        description = other.description;
        gradingKeyFk = other.gradingKeyFk;
        gradingKeyMaxPoints = other.gradingKeyMaxPoints;
    }
}
