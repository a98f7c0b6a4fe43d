using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The sync settings page, also shown in the sync-in-progress dialog. Its members come with the
/// settings pages; the backup service only resolves it for that dialog.
/// </summary>
public partial class SyncSettingsViewModel : ObservableObject
{
}
