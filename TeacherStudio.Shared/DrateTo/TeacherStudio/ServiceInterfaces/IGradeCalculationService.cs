using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IGradeCalculationService
{
    string GetDirectDisplayGradeOfGradingRecord(GradingSystemEnum gradingSystem, GradingCriteria gradingCriteria, GradingKey gradingKey, GradingRecord gradingRecord);
}
