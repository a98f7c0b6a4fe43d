using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A column header of the course performance table: an attendance count, a grading criterion or
/// a remark status.
/// </summary>
public class StudentPerformanceHeaderViewModel : ObservableObject
{
    public StudentPerformanceCellType Type { get; init; }

    public string Title { get; init; }

    public string Icon { get; init; }

    public string ModifierIcon { get; init; }

    public string Color { get; init; }

    /// <summary>
    /// Categories show the course colour in full, single grades faded.
    /// </summary>
    public double ColorOpacity { get; init; }

    public List<MenuItemViewModel> MenuItems { get; init; }

    public GradingCriteria GradingCriteria { get; init; }

    public RemarkStatus RemarkStatus { get; init; }
}
