namespace DrateTo.TeacherStudio.Models.Factories;

public class ModelFactory : IModelFactory
{
    /// <summary>
    /// A root criterion always is a category and is bound to the course; it has no parent
    /// criterion.
    /// </summary>
    public GradingCriteria CreateRootGradingCriteria(int _courseFK, string _gradingSystemFK, int _weight = 1)
    {
        return new GradingCriteria()
        {
            courseFK = _courseFK,
            gradingsystemFK = _gradingSystemFK,
            isCategory = true,
            weight = _weight,
        };
    }

    /// <summary>
    /// A child criterion links to its parent through gradingcriteriaFK and takes no course key.
    /// </summary>
    public GradingCriteria CreateChildGradingCriteria(string _gradingSystemFK, int _gradingcriteriaFK, bool _isCategory, int _weight = 1)
    {
        return new GradingCriteria()
        {
            gradingsystemFK = _gradingSystemFK,
            gradingcriteriaFK = _gradingcriteriaFK,
            isCategory = _isCategory,
            weight = _weight
        };
    }

    public GradingRecord CreateGradingRecord(int gradingCriteriaFK_, int courseMembershipFK_, int studentFk_)
    {
        return new GradingRecord()
        {
            gradingcriteriaFK = gradingCriteriaFK_,
            coursemembershipFK = courseMembershipFK_,
            studentFk = studentFk_
        };
    }

    /// <summary>
    /// Only the membership id is read from membership, so it must not be null; null column or row
    /// leaves the seat unplaced.
    /// </summary>
    public Seat CreateSeatingPlan(CourseMembership membership, int? studentColumn, int? studentRow)
    {
        return new Seat()
        {
            courseMembershipFK = membership.id,
            column = studentColumn,
            row = studentRow,
        };
    }
}
