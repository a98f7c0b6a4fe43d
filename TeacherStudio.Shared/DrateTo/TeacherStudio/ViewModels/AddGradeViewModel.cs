using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Adding a grade below a category of the tree, optionally for a lesson.
/// </summary>
public class AddGradeViewModel : ObservableObject
{
    private GradingTreeViewModel _tree;
    private GradingCategoryViewModel _gradingCategory;
    private Appointment _appointment;

    public void Init(GradingTreeViewModel tree, GradingCategoryViewModel gradingCategory, Appointment appointment)
    {
        _tree = tree;
        _gradingCategory = gradingCategory;
        _appointment = appointment;
    }
}
