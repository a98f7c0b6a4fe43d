using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Has no members of its own; IRequestScopeFactory.CreateDebugSettings creates it.
/// </summary>
public class DebugSettingsViewModel : ObservableRecipient
{
}
