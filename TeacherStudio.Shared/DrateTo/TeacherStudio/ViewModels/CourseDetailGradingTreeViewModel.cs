using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The grading tree tab of a course term, over the aggregate the term loaded.
/// </summary>
public class CourseDetailGradingTreeViewModel : ObservableObject
{
    private CourseGradingTreeAggregate _courseGradingTree;

    public void Init(CourseGradingTreeAggregate courseGradingTree)
    {
        _courseGradingTree = courseGradingTree;
    }

    /// <summary>
    /// Takes over a freshly loaded aggregate instead of building a new tree view model.
    /// </summary>
    public void Reset(CourseGradingTreeAggregate courseGradingTree)
    {
        _courseGradingTree = courseGradingTree;
    }
}
