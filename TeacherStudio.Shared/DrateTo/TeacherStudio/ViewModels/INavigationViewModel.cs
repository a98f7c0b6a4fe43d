namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A page's view model; the shell's header shows these for the current page.
/// </summary>
public interface INavigationViewModel
{
    string Title { get; }
    string Subtitle { get; }
    string Color { get; }
    string Initials { get; }
    object? ImageSource { get; }
}
