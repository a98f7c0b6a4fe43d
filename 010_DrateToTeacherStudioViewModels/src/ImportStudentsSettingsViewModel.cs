using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

public partial class ImportStudentsSettingsViewModel : ObservableRecipient
{
}
