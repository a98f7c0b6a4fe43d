namespace DrateTo.TeacherStudio.Models.Factories;

/// <summary>
/// Builds new models with foreign keys set; nothing here saves them.
/// </summary>
public interface IModelFactory
{
    public GradingCriteria CreateRootGradingCriteria(int _courseFK, string _gradingSystemFK, int _weight = 1);
    public GradingCriteria CreateChildGradingCriteria(string _gradingSystemFK, int _gradingcriteriaFK, bool _isCategory, int _weight = 1);
    public GradingRecord CreateGradingRecord(int gradingCriteriaFK_, int courseMembershipFK_, int studentFk_);
    public Seat CreateSeatingPlan(CourseMembership membership, int? studentColumn, int? studentRow);
}
