using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Common base of the checklists and todo lists their entries belong to.
/// </summary>
public abstract class BaseChecklistViewModel : ObservableRecipient
{
}
