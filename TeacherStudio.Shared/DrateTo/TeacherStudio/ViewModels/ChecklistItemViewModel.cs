using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered for a checklist's entries; no caller uses members yet.
/// </summary>
public class ChecklistItemViewModel : ObservableObject
{
}
