using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A filter entry tied to one course, taking its name and colour from that course.
/// </summary>
public class ItemFilterCourseViewModel : ItemFilterViewModel
{
    #region private properties

    private Course _course;

    #endregion

    public void Init(Course course)
    {
        _course = course;
    }

    public Course Course => _course;

    public override string DisplayName => _course.title;

    public override string Color => _course.courseColor;

    /// <summary>
    /// A course filter never selects all items.
    /// </summary>
    public override bool IsAll => false;
}
