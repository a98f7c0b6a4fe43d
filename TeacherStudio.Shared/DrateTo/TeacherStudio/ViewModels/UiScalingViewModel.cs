using DrateTo.Common;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Pairs a scaling value with its display text; both are fixed at construction.
/// </summary>
public class UiScalingViewModel
{
    public UiScalingViewModel(UiScaling scaling, string text)
    {
        Scaling = scaling;
        Text = text;
    }

    public UiScaling Scaling { get; }
    public string Text { get; }
}
