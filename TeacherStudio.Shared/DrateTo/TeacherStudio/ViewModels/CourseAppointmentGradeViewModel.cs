using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A grade row of a lesson; rows are ordered by DisplayTitle.
/// </summary>
public class CourseAppointmentGradeViewModel : ObservableObject
{
    public string DisplayTitle { get; set; }
}
