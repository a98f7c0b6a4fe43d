using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student's grade for one criterion, shown in the course's grading system; "-" when there is none.
/// </summary>
public class GradeViewModel : ObservableObject
{
    private readonly IDataService _dataService;
    private readonly ITeacherStudioSettingsService _settingsService;

    private Course _course;
    private Student _student;
    private GradingCriteria _gradingCriteria;

    public GradeViewModel(IDataService dataService, ITeacherStudioSettingsService settingsService)
    {
        _dataService = dataService;
        _settingsService = settingsService;
    }

    public void Init(Course course, Student student, GradingCriteria gradingCriteria)
    {
        _course = course;
        _student = student;
        _gradingCriteria = gradingCriteria;
    }

    /// <summary>
    /// Null without a student, so every grade shows "-" and Remarks is null.
    /// </summary>
    private CourseMembership CourseMembership => _student == null ? null : _dataService.GetCourseMembership(_course, _student);

    // The school grade is always in the final score's grading system, as in the Excel export.
    private GradingSystemEnum GradingSystem => _dataService.GetFinalScoreCriteria(_course).gradingsystemFK.GetGradingSystem();

    private double EffectiveGrade
    {
        get
        {
            var courseMembership = CourseMembership;
            if (courseMembership == null)
            {
                // double.MinValue marks "no grade"; both display properties compare against it
                // exactly.
                return double.MinValue;
            }
            // Computed anew on every read from the current data and settings; nothing is cached.
            return GradingSystem.GetEffectiveGrade(courseMembership, _gradingCriteria, _dataService, (GradeCalculationBehavior)_settingsService.GradeCalculationBehavior,
                _settingsService.GetRoundingBehavior(), _dataService.GetGradingKey(_gradingCriteria));
        }
    }

    public string DisplayGrade
    {
        get
        {
            var effectiveGrade = EffectiveGrade;
            // Rounded with the settings' rounding behaviour before display; DisplayRealGrade shows
            // the same value unrounded.
            return effectiveGrade == double.MinValue ? "-" : GradingSystem.GetDisplayValue(GradingSystem.GetRoundedGrade(effectiveGrade, _settingsService.GetRoundingBehavior()));
        }
    }

    /// <summary>
    /// The unrounded grade: categories in the calculation behaviour's format, other criteria as "{0:0.00}".
    /// </summary>
    public string DisplayRealGrade
    {
        get
        {
            var effectiveGrade = EffectiveGrade;
            if (effectiveGrade == double.MinValue)
            {
                return "-";
            }
            // Single criteria always show two decimals in the current culture, e.g. a scaled value
            // of 2.5 becomes "2.50".
            return string.Format(_gradingCriteria.isCategory ? ((GradeCalculationBehavior)_settingsService.GradeCalculationBehavior).GetGradeFormat() : "{0:0.00}", GradingSystem.GetGradeOnScale(effectiveGrade));
        }
    }

    public string Remarks
    {
        get
        {
            var courseMembership = CourseMembership;
            // Null also when no grading record exists for this criterion.
            return courseMembership == null ? null : _dataService.GetGradingRecord(_gradingCriteria, courseMembership)?.remark;
        }
    }
}
