using DrateTo.TeacherStudio.Models;

namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Moves between pages. A page is named by its view, e.g. "Views.HomeView".
/// </summary>
public interface INavigationService
{
    void Navigate(string sourcePageTypeName, object parameter = null, bool forceDispatch = false);

    /// <summary>
    /// Clears the page stack and opens the page.
    /// </summary>
    void NavigateTo(string sourcePageTypeName, bool forceDispatch = false);

    /// <summary>
    /// Opens the course page, on the given view; with switchTo it replaces the current page.
    /// </summary>
    void NavigateToCourse(Course course, string view = null, bool switchTo = false);

    /// <summary>
    /// Opens the student's page, in the course when one is given.
    /// </summary>
    void NavigateToStudent(Course course, Student student, string view = null);

    Task GoBack();
    bool IsCurrentPage(string sourcePageTypeName);
    void RemoveFromBackStack(string sourcePageTypeName);
}
