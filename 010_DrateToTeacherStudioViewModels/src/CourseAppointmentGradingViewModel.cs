using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Grading facet of an appointment screen.
/// </summary>
public class CourseAppointmentGradingViewModel : FacetteItemViewModel
{
    private Course _course;
    private Appointment _appointment;

    public void Init(Course course, Appointment appointment)
    {
        _course = course;
        _appointment = appointment;
    }

    public override string Title =>
        Resources.Grading;
}
