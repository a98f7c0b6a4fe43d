using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A cell of the course performance table: a student's grade for a criterion, or how often the
/// student got a remark status.
/// </summary>
public class StudentPerformanceCellViewModel : ObservableObject
{
    public string DisplayText { get; init; }

    public bool IsVisible { get; init; } = true;

    /// <summary>
    /// Only single grades can be edited; categories are calculated.
    /// </summary>
    public bool IsEditable { get; init; }

    public bool IsBold { get; init; }

    public string Color { get; init; }

    public double Width { get; init; } = 48;

    public double BorderThickness { get; init; } = 1;

    public RelayCommand<object> EditCommand { get; init; }
}
