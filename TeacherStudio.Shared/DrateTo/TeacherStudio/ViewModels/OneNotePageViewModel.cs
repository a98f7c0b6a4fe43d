using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Wraps a page for the picker; SavePage stores its Page.Id.
/// </summary>
public class OneNotePageViewModel
{
    public OneNotePage Page { get; set; }
}
