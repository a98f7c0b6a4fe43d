using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// A student's grades in the grading tree, as scale positions (best grade 0); double.MinValue
/// stands for no grade.
/// </summary>
public static class GradeCalculationExtensions
{
    /// <summary>
    /// The grade that counts: the student's record in the criteria (on a category, a grade given
    /// there overwrites the calculated one), else a category's calculated grade.
    /// </summary>
    public static double GetEffectiveGrade(this GradingSystemEnum gradingSystem, CourseMembership courseMembership, GradingCriteria gradingCriteria,
        IDataService dataService, GradeCalculationBehavior gradeCalculationBehavior, RoundingBehavior roundingBehavior, GradingKey gradingKey = null)
    {
        var gradingRecord = dataService.GetGradingRecord(gradingCriteria, courseMembership);
        if (gradingRecord?.grade is int grade)
        {
            return gradingSystem.GetGrade(gradingCriteria, gradingKey, grade) ?? double.MinValue;
        }
        return gradingCriteria.isCategory
            ? gradingSystem.GetCumulativeGrade(courseMembership, gradingCriteria, true, dataService, gradeCalculationBehavior, roundingBehavior, gradingKey)
            : double.MinValue;
    }

    /// <summary>
    /// A category's calculated grade: the average of its children's grades by their weights, the
    /// children without a grade left out, treated as the calculation behaviour says. A child
    /// category counts with its effective grade when useGivenGrades, else with its calculated one.
    /// A single grade gives its record's grade.
    /// </summary>
    public static double GetCumulativeGrade(this GradingSystemEnum gradingSystem, CourseMembership courseMembership, GradingCriteria gradingCriteria, bool useGivenGrades,
        IDataService dataService, GradeCalculationBehavior gradeCalculationBehavior, RoundingBehavior roundingBehavior, GradingKey gradingKey)
    {
        if (!gradingCriteria.isCategory)
        {
            return gradingSystem.GetEffectiveGrade(courseMembership, gradingCriteria, dataService, gradeCalculationBehavior, roundingBehavior, gradingKey);
        }
        double sum = 0, weights = 0;
        foreach (var child in dataService.GetGradingCriterias(gradingCriteria))
        {
            var childKey = dataService.GetGradingKey(child);
            var grade = useGivenGrades || !child.isCategory
                ? gradingSystem.GetEffectiveGrade(courseMembership, child, dataService, gradeCalculationBehavior, roundingBehavior, childKey)
                : gradingSystem.GetCumulativeGrade(courseMembership, child, false, dataService, gradeCalculationBehavior, roundingBehavior, childKey);
            if (grade != double.MinValue)
            {
                sum += child.weight * grade;
                weights += child.weight;
            }
        }
        return weights > 0 ? gradingSystem.Apply(gradeCalculationBehavior, sum / weights, roundingBehavior) : double.MinValue;
    }

    private static double Apply(this GradingSystemEnum gradingSystem, GradeCalculationBehavior gradeCalculationBehavior, double grade, RoundingBehavior roundingBehavior)
    {
        return gradeCalculationBehavior switch
        {
            GradeCalculationBehavior.Round100 => Math.Round(grade, 2, MidpointRounding.AwayFromZero),
            GradeCalculationBehavior.Round10 => Math.Round(grade, 1, MidpointRounding.AwayFromZero),
            GradeCalculationBehavior.Trunc100 => Math.Truncate(Math.Round(grade * 100, 9)) / 100,
            GradeCalculationBehavior.Trunc10 => Math.Truncate(Math.Round(grade * 10, 9)) / 10,
            GradeCalculationBehavior.Trunc => Math.Truncate(Math.Round(grade, 9)),
            GradeCalculationBehavior.RoundGrade => gradingSystem.GetRoundedGrade(grade, roundingBehavior),
            GradeCalculationBehavior.RoundUpGrade => gradingSystem.GetRoundedGrade(grade, RoundingBehavior.Up),
            GradeCalculationBehavior.RoundDownGrade => gradingSystem.GetRoundedGrade(grade, RoundingBehavior.Down),
            _ => grade,
        };
    }
}
