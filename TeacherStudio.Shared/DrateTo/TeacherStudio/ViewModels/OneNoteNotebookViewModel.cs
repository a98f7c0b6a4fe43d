using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Wraps a notebook for the picker; selecting it lists its Sections.
/// </summary>
public class OneNoteNotebookViewModel
{
    public Notebook Notebook { get; set; }
}
