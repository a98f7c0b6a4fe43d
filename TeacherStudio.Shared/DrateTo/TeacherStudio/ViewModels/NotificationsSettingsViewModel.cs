using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Has no members of its own; RequestScopeFactory resolves it from the service provider by type.
/// </summary>
public class NotificationsSettingsViewModel : ObservableRecipient
{
}
