using System.Threading.Tasks;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.XamarinForms.Services;

/// <summary>
/// Caches the license in settings so offline checks can answer without the store.
/// </summary>
public class TeacherAppLicenseService : ITeacherAppLicenseService
{
    private readonly ILicenseService _licenseService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly INetworkService _networkService;
    private readonly IPlatformService _platformService;
    private readonly IAnalyticsService _analyticsService;

    public TeacherAppLicenseService(ILicenseService licenseService, ITeacherStudioSettingsService settingsService, INetworkService networkService, IPlatformService platformService, IAnalyticsService analyticsService)
    {
        _licenseService = licenseService;
        _settingsService = settingsService;
        _networkService = networkService;
        _platformService = platformService;
        _analyticsService = analyticsService;
    }

    /// <summary>
    /// Only Success sets the cached flag; Pending and None leave it unchanged.
    /// </summary>
    public async Task<LicenseResponse> RequestProductPurchaseAsync(string feature)
    {
        var response = await _licenseService.RequestProductPurchaseAsync(feature);
        if (response == LicenseResponse.Success)
            _settingsService.LicenseUnlimitedCoursesActive = true;

        return response;
    }

    public async Task<bool> HasLicense(string feature)
    {
        // Offline grace: with LastLicenseCheck Monday 10:00, the offline check returns true until
        // Saturday 10:00, measured on the local clock.
        if (_settingsService.LicenseUnlimitedCoursesActive)
        {
            // Apple license is permanent
            if (_platformService.IsApple)
                return true;
            else if (_networkService.IsNetworkAvailable())
                return await UpdateLicense(feature);
            // No network is available, check when last license check was made
            // if more than 5 days didn't connect, we have to say it's no longer active
            else if (_settingsService.LastLicenseCheck.AddDays(5) > System.DateTime.Now)
                return true;
            else
                return false;
        }
        else
        {
            // 2021-04-21:??? No longer honoring the iOS license, as people even without us letting them have it are requesting it.
            if (_platformService.IsiOs)
                return false;
            // Any store answer, including false, overwrites the cached flag and check time.
            return await UpdateLicense(feature);
        }
    }

    public async Task<bool> RestoreLicense(string feature)
    {
        return await UpdateLicense(feature);
    }

    /// <summary>
    /// Apart from macOS, the store result replaces the cached flag, so a store call that fails and
    /// returns false clears the license.
    /// </summary>
    private async Task<bool> UpdateLicense(string feature)
    {
        // 2021-04-21: No longer Honoring the MacOs license, as people even without us letting them have it are requesting it.
        if (_platformService.IsMacOs)
            return false;

        // On macOS the method returns before this point, so settings are not touched there.
        _analyticsService.TrackEvent("UpdateLicense - Feature: " + feature);
        var isActiveResult = await _licenseService.HasLicense(feature);
        _settingsService.LicenseUnlimitedCoursesActive = isActiveResult;
        _settingsService.LastLicenseCheck = System.DateTime.Now;
        _analyticsService.TrackEvent($"isActive = {isActiveResult}");
        return isActiveResult;
    }
}
