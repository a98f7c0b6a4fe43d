using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The grades as shown; the calculation itself is in GradeCalculationExtensions.
/// </summary>
public class GradeCalculationService : IGradeCalculationService
{
    /// <summary>
    /// The record's own grade, not a calculated one; "-" without one.
    /// </summary>
    public string GetDirectDisplayGradeOfGradingRecord(GradingSystemEnum gradingSystem, GradingCriteria gradingCriteria, GradingKey gradingKey, GradingRecord gradingRecord)
    {
        return gradingSystem.GetDisplayValue(gradingCriteria, gradingKey, gradingRecord);
    }
}
