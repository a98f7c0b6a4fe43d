using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog for the startup password. The caller checks the old password and stores the new hash
/// once the dialog closes with the primary button.
/// </summary>
public class ChangePasswordViewModel : ObservableObject
{
    private string _oldPassword = string.Empty;
    private string _newPassword = string.Empty;
    private RelayCommand? _confirmChangesCommand;

    public void Init(string currentPasswordHash)
    {
        NeedsOldPasswordCheck = !string.IsNullOrEmpty(currentPasswordHash);
    }

    public bool NeedsOldPasswordCheck { get; private set; }

    public string OldPassword
    {
        get => _oldPassword;
        set => SetProperty(ref _oldPassword, value);
    }

    public string NewPassword
    {
        get => _newPassword;
        set
        {
            if (SetProperty(ref _newPassword, value))
            {
                ConfirmChangesCommand.NotifyCanExecuteChanged();
            }
        }
    }

    // Only enables the primary button; an empty password can't be confirmed.
    public RelayCommand ConfirmChangesCommand
        => _confirmChangesCommand ??= new RelayCommand(() => { }, () => !string.IsNullOrEmpty(NewPassword));
}
