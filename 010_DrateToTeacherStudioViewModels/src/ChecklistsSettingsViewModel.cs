using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The checklists settings page; SettingsViewModel creates a new one per read and deactivates the old one.
/// </summary>
public class ChecklistsSettingsViewModel : ObservableRecipient
{
}
