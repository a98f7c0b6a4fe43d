using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Licence state for the licence bar: whose TeacherStudio+ licence this device holds, and a
/// warning while the last licence check failed.
/// </summary>
public class LicensingSettingsViewModel : ObservableRecipient
{
    private readonly ITeacherStudioLicenseService _licenseService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IMessageBoxService _messageBoxService;
    private string _licenseAccount = string.Empty;
    private AsyncRelayCommand? _licenseWarningCommand;

    public LicensingSettingsViewModel(ITeacherStudioLicenseService licenseService, ITeacherStudioSettingsService settingsService, IMessageBoxService messageBoxService)
    {
        _licenseService = licenseService;
        _settingsService = settingsService;
        _messageBoxService = messageBoxService;
        // Not awaited: LicenseAccount stays empty until the check completes.
        _ = LoadLicense();
    }

    public string LicenseAccount
    {
        get => _licenseAccount;
        private set => SetProperty(ref _licenseAccount, value);
    }

    /// <summary>
    /// Reads the stored error on each access; this property raises no change notification of its
    /// own.
    /// </summary>
    public bool ShowLicenseWarning => _settingsService.LastLicenseError != (int)LicenseError.None;

    /// <summary>
    /// The message uses the error stored at the moment the command runs.
    /// </summary>
    public AsyncRelayCommand LicenseWarningCommand
        => _licenseWarningCommand ??= new AsyncRelayCommand(() => _messageBoxService.ShowAsync(LicenseErrorText((LicenseError)_settingsService.LastLicenseError), Resources.Licensing));

    private async Task LoadLicense()
    {
        var response = await _licenseService.CheckLicense();
        // License is read only when IsSuccessful is true; otherwise no account is shown.
        LicenseAccount = response.IsSuccessful ? string.Format(Resources.PlusLicenseForCustomer, response.License!.CustomerName) : string.Empty;
    }

    /// <summary>
    /// Any other value, None included, falls back to the not-found text.
    /// </summary>
    private static string LicenseErrorText(LicenseError error) => error switch
    {
        LicenseError.FileEmpty => Resources.LicenseFileEmpty,
        LicenseError.FileCorrupt => Resources.LicenseFileCorrupt,
        LicenseError.TamperedFile => Resources.LicenseFileTampered,
        LicenseError.MachineIdNotMatching => Resources.LicenseFileWrongMachineId,
        LicenseError.Expired => Resources.LicenseExpired,
        LicenseError.Inactive => Resources.LicenseInactive,
        _ => Resources.LicenseFileNotFound
    };
}
