using System.Globalization;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A stored grade (GradingRecord.grade) is the position of the grade on its system's scale, the
/// best grade at 0, so averages and rounding work alike in every system. Under a grading key the
/// record holds the points reached (or the percent, when the key uses percent) instead.
/// </summary>
public static class GradingSystemExtensions
{
    /// <summary>
    /// The value stored in GradingCriteria.gradingsystemFK: the member name.
    /// </summary>
    public static string GetDBId(this GradingSystemEnum gradingSystem) => gradingSystem.ToString();

    public static GradingSystemEnum GetGradingSystem(this string gradingSystem)
    {
        return Enum.TryParse(gradingSystem, true, out GradingSystemEnum result) ? result : GradingSystemEnum.Unknown;
    }

    public static string GetTitle(this GradingSystemEnum gradingSystem)
    {
        return gradingSystem == GradingSystemEnum.Unknown
            ? string.Empty
            : ResourcesInstance.Instance.GetString("GradingSystem" + gradingSystem);
    }

    /// <summary>
    /// The grades of the system from best to worst.
    /// </summary>
    public static IReadOnlyList<string> GetScale(this GradingSystemEnum gradingSystem) => gradingSystem switch
    {
        GradingSystemEnum.Germany1To6 => Steps(1, 6, 1, "0"),
        GradingSystemEnum.Germany1To6Tendency => [..Tendency(Steps(1, 5, 1, "0")), "6"],
        GradingSystemEnum.Germany1To6QuarterGrades => Steps(1, 6, 0.25, "0.00"),
        GradingSystemEnum.Germany15Points => Steps(15, 0, -1, "0"),
        GradingSystemEnum.GermanyTertiary => Values("0.0", 1, 1.3, 1.7, 2, 2.3, 2.7, 3, 3.3, 3.7, 4, 5),
        GradingSystemEnum.GermanyDecimal => Steps(1, 6, 0.1, "0.0"),
        GradingSystemEnum.Germany1To8Decimal => Steps(1, 8, 0.1, "0.0"),
        GradingSystemEnum.GermanyHalf1To6 => Steps(1, 6, 0.5, "0.#"),
        GradingSystemEnum.GermanyHamburg => Hamburg,
        GradingSystemEnum.GermanyHamburgTendency => Tendency(Hamburg),
        GradingSystemEnum.Germany1To10HalfGrades => Steps(1, 10, 0.5, "0.#"),
        GradingSystemEnum.Austria1To5 => Steps(1, 5, 1, "0"),
        GradingSystemEnum.Austria1To5Tendency => [..Tendency(Steps(1, 4, 1, "0")), "5"],
        GradingSystemEnum.Austria1To5QuarterGrades => Steps(1, 5, 0.25, "0.00"),
        GradingSystemEnum.Austria1vTo5gTendency => Tendency(Austria1vTo5g),
        GradingSystemEnum.Austria1vTo5gQuarterGrades => Austria1vTo5g,
        GradingSystemEnum.Switzerland6To1 => Steps(6, 1, -1, "0"),
        GradingSystemEnum.Switzerland6To1HalfGrades => Steps(6, 1, -0.5, "0.#"),
        GradingSystemEnum.Switzerland6To1QuarterGrades => Steps(6, 1, -0.25, "0.00"),
        GradingSystemEnum.Switzerland6To1Decimal => Steps(6, 1, -0.1, "0.0"),
        GradingSystemEnum.Percent => Steps(100, 0, -1, "0'%'"),
        GradingSystemEnum.Germany0To20 => Steps(20, 0, -1, "0"),
        GradingSystemEnum.Germany0To15HalfGrades => Steps(15, 0, -0.5, "0.#"),
        GradingSystemEnum.Germany1To5Tendency => [..Tendency(Steps(1, 4, 1, "0")), "5"],
        GradingSystemEnum.Germany1To7Tendency => [..Tendency(Steps(1, 6, 1, "0")), "7"],
        GradingSystemEnum.Germany1To8Tendency => [..Tendency(Steps(1, 7, 1, "0")), "8"],
        GradingSystemEnum.Germany1To8 => Steps(1, 8, 1, "0"),
        GradingSystemEnum.UsaAToF => ["A", "B", "C", "D", "F"],
        GradingSystemEnum.UsaAToFTendency => [..Tendency(["A", "B", "C", "D"]), "F"],
        GradingSystemEnum.GreatBritainAToU => ["A*", "A", "B", "C", "D", "E", "U"],
        GradingSystemEnum.Netherlands10To1 => Steps(10, 0, -1, "0"),
        GradingSystemEnum.Bulgaria6To1 => Steps(6, 1, -1, "0"),
        GradingSystemEnum.Denmark12ToMinus3 => ["12", "10", "7", "4", "02", "00", "-3"],
        GradingSystemEnum.Estoria5To1 => Steps(5, 1, -1, "0"),
        GradingSystemEnum.France20To0 => Steps(20, 0, -1, "0"),
        GradingSystemEnum.Austria4To0 => Steps(4, 0, -1, "0"),
        _ => [],
    };

    /// <summary>
    /// The grade at a scale position; "-" outside the scale.
    /// </summary>
    public static string GetDisplayValue(this GradingSystemEnum gradingSystem, int grade)
    {
        var scale = gradingSystem.GetScale();
        return grade >= 0 && grade < scale.Count ? scale[grade] : "-";
    }

    /// <summary>
    /// A calculated scale position as a grade of the system: between numeric neighbours on the
    /// scale the value between them (Germany 1–6: 0.5 gives 1.5), otherwise the position counted from 1.
    /// </summary>
    public static double GetGradeOnScale(this GradingSystemEnum gradingSystem, double grade)
    {
        var scale = gradingSystem.GetScale();
        int lower = (int)Math.Floor(grade), upper = (int)Math.Ceiling(grade);
        return lower >= 0 && upper < scale.Count && double.TryParse(scale[lower], out var first) && double.TryParse(scale[upper], out var last)
            ? first + (grade - lower) * (last - first)
            : grade + 1;
    }

    /// <summary>
    /// The record's grade as shown; "-" without one.
    /// </summary>
    public static string GetDisplayValue(this GradingSystemEnum gradingSystem, GradingCriteria gradingCriteria,
        GradingKey gradingKey, GradingRecord gradingRecord)
    {
        var grade = gradingRecord?.grade is int stored ? gradingSystem.GetGrade(gradingCriteria, gradingKey, stored) : null;
        return grade is double position ? gradingSystem.GetDisplayValue(gradingSystem.GetRoundedGrade(position, RoundingBehavior.Real)) : "-";
    }

    /// <summary>
    /// The scale position of a stored grade. Under a grading key the points (or percent) reached
    /// give the share of the maximum, which is spread evenly over the scale; null when the key has
    /// no maximum.
    /// </summary>
    public static double? GetGrade(this GradingSystemEnum gradingSystem, GradingCriteria gradingCriteria, GradingKey gradingKey, int grade)
    {
        if (gradingKey == null)
        {
            return grade;
        }
        var maxPoints = gradingKey.usePercent ? 100 : gradingCriteria?.gradingKeyMaxPoints ?? gradingKey.maxPoints;
        if (maxPoints is not > 0)
        {
            return null;
        }
        var share = Math.Clamp((double)grade / maxPoints.Value, 0, 1);
        return (1 - share) * (gradingSystem.GetScale().Count - 1);
    }

    /// <summary>
    /// A calculated grade rounded to a scale position: half way goes to the worse grade, or to the
    /// better one with RealPreferBetterGrade (the student's favour); Up always to the worse, Down
    /// always to the better.
    /// </summary>
    public static int GetRoundedGrade(this GradingSystemEnum gradingSystem, double grade, RoundingBehavior roundingBehavior)
    {
        // Calculated averages carry float noise, such as 1.4999999999999998 for 1.5.
        grade = Math.Round(grade, 9);
        return (int)(roundingBehavior switch
        {
            RoundingBehavior.RealPreferBetterGrade => Math.Ceiling(grade - 0.5),
            RoundingBehavior.Up => Math.Ceiling(grade),
            RoundingBehavior.Down => Math.Floor(grade),
            _ => Math.Round(grade, MidpointRounding.AwayFromZero),
        });
    }

    /// <summary>
    /// The format of a calculated grade: as many decimals as the calculation keeps.
    /// </summary>
    public static string GetGradeFormat(this GradeCalculationBehavior gradeCalculationBehavior) => gradeCalculationBehavior switch
    {
        GradeCalculationBehavior.Round10 or GradeCalculationBehavior.Trunc10 => "{0:0.0}",
        GradeCalculationBehavior.Exact or GradeCalculationBehavior.Round100 or GradeCalculationBehavior.Trunc100 => "{0:0.00}",
        _ => "{0:0}",
    };

    private static readonly string[] Hamburg = ["E1", "E2", "E3", "E4", "E5", "E6", "G1", "G2", "G3", "G4", "G5", "G6"];
    private static readonly string[] Austria1vTo5g = ["1v", "2v", "3v", "4v", "1g", "2g", "3g", "4g", "5g"];

    private static string[] Steps(double first, double last, double step, string format)
    {
        var count = (int)Math.Round((last - first) / step) + 1;
        return Values(format, Enumerable.Range(0, count).Select(i => first + i * step).ToArray());
    }

    private static string[] Values(string format, params double[] values) =>
        values.Select(value => value.ToString(format, CultureInfo.CurrentCulture)).ToArray();

    // "2" becomes "2+", "2", "2-".
    private static string[] Tendency(IEnumerable<string> grades) => grades.SelectMany(g => new[] { g + "+", g, g + "-" }).ToArray();
}
