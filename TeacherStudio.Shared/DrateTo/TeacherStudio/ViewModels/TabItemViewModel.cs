namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Plain properties with no change notification: a change made after binding does not reach the
/// view.
/// </summary>
public class TabItemViewModel
{
    public string Text { get; set; }
    public string Icon { get; set; }
}
