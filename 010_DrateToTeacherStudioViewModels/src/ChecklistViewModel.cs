using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered for a checklist; no caller uses members yet.
/// </summary>
public class ChecklistViewModel : BaseChecklistViewModel
{
}
