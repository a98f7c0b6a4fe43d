using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The startup password: the shell awaits CheckLoginPassword before it opens the data.
/// </summary>
public class CheckLoginPasswordViewModel : ObservableRecipient
{
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IEncryptionService _encryptionService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IMessageBoxService _messageBoxService;
    private string _password = string.Empty;

    public CheckLoginPasswordViewModel(ITeacherStudioSettingsService settingsService, IEncryptionService encryptionService, IContentDialogService contentDialogService, IMessageBoxService messageBoxService)
    {
        _settingsService = settingsService;
        _encryptionService = encryptionService;
        _contentDialogService = contentDialogService;
        _messageBoxService = messageBoxService;
    }

    public string Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }

    /// <summary>
    /// With ProtectStartup set, asks for the password until it matches LoginPassword2. The reset
    /// address turns ProtectStartup off meanwhile, which ends the asking.
    /// </summary>
    public async Task CheckLoginPassword()
    {
        while (_settingsService.ProtectStartup)
        {
            Password = string.Empty;
            await _contentDialogService.ShowAsync(this, Resources.LoginPassword, "CheckLoginPasswordTemplate", Resources.Unlock, null!, preventClosingOnBackPressed: true);
            if (!_settingsService.ProtectStartup || _encryptionService.VerifyHash(_settingsService.LoginPassword2, Password))
                return;
            await _messageBoxService.ShowAsync(Resources.WrongPasswordMessage, Resources.WrongPasswordTitle);
        }
    }
}
