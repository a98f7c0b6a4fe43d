using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A sync database in the cloud folder, or (IsNew) the entry whose name the user types.
/// </summary>
public partial class SetupAutoSyncDatabaseViewModel : ObservableObject
{
    [ObservableProperty] private string _name;
    [ObservableProperty] private bool _isSelected;

    public SetupAutoSyncDatabaseViewModel(string name, bool isNew)
    {
        _name = name;
        IsNew = isNew;
    }

    public bool IsNew { get; }
}
