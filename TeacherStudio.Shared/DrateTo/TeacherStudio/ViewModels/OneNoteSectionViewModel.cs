using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Wraps a section; selecting it loads its pages by Section.Id.
/// </summary>
public class OneNoteSectionViewModel
{
    public OneNoteSection Section { get; set; }
}
