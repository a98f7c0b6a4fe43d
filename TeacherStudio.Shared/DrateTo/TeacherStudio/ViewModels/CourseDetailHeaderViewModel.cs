using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The header of the course detail; no view binds a value of it yet.
/// </summary>
public class CourseDetailHeaderViewModel : ObservableObject
{
    private Course _course;

    public void Init(Course course)
    {
        _course = course;
    }

    /// <summary>
    /// Re-reads every value after the course changed.
    /// </summary>
    public void Update() => OnPropertyChanged(string.Empty);
}
