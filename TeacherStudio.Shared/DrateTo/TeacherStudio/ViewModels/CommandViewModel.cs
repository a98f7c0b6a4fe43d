using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Adds nothing to ObservableRecipient; derived types get its messenger.
/// </summary>
public class CommandViewModel : ObservableRecipient
{
}
