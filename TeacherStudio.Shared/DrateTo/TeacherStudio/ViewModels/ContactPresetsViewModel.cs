using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The names offered for a student's contacts; the first is the default for a new contact.
/// </summary>
public class ContactPresetsViewModel
{
    public List<string> Items { get; } = new()
    {
        Resources.ContactPresetStudent,
        Resources.ContactPresetMother,
        Resources.ContactPresetFather,
        Resources.ContactPresetParents,
        Resources.ContactPresetFurther
    };
}
