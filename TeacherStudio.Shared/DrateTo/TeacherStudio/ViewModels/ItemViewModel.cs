using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Common base for list rows, so each row can use the messenger of ObservableRecipient.
/// </summary>
public class ItemViewModel : ObservableRecipient
{
}
