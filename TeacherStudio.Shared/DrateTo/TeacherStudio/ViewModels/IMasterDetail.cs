namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A list with one selected item, for its detail and sorting view models.
/// </summary>
public interface IMasterDetail
{
    Task Sort();
    void SelectNextItem();
    void SelectPreviousItem();
}

public enum ListViewSelectionMode
{
    Single,
    Multiple,
}
