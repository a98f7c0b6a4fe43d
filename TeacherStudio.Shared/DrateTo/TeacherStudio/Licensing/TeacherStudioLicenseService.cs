namespace DrateTo.TeacherStudio.Licensing;

using Newtonsoft.Json;
using Refit;
using System.Net;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System.Net.Http;
using DrateTo.CrossPlatform;

/// <summary>
/// Talks to the licensing API and keeps the license as a JSON file in the local folder.
/// CheckLicense works from that file without the network.
/// </summary>
public class TeacherStudioLicenseService : ITeacherStudioLicenseService
{
    private readonly IStorageService _storageService;
    private readonly IDeviceService _deviceService;
    private readonly INetworkService _networkService;
    private readonly IPlatformService _platformService;
    private readonly IAnalyticsService _analyticsService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IFeatureFlagService _featureFlagService;

    private string licenseFilename = "l";
    private string baseAddress = "https://licensing-api.example";

    public TeacherStudioLicenseService(IStorageService storageService, IDeviceService deviceService, INetworkService networkService, IPlatformService platformService, ITeacherStudioSettingsService settingsService, IFeatureFlagService featureFlagService, IAnalyticsService analyticsService)
    {
        _storageService = storageService;
        _deviceService = deviceService;
        _networkService = networkService;
        _platformService = platformService;
        _analyticsService = analyticsService;
        _settingsService = settingsService;
        _featureFlagService = featureFlagService;
    }

    /// <summary>
    /// A fresh HttpClient and Refit proxy are built for every call, with bodies serialized by
    /// Newtonsoft.Json.
    /// </summary>
    private ITeacherStudioLicenseApi GetTeacherStudioLicenseApi()
    {
        var httpClient = new HttpClient(new HttpLoggingHandler() as HttpMessageHandler);
        httpClient.BaseAddress = new Uri(baseAddress);

        var settings = new RefitSettings { ContentSerializer = new NewtonsoftJsonContentSerializer(), };
        var api = RestService.For<ITeacherStudioLicenseApi>(httpClient, settings);
        return api;
    }

    /// <summary>
    /// All four must hold: the remote flag, the user setting, an activated machine, and no stored
    /// license error (0 is LicenseError.None). The same rule applies to the other two features.
    /// </summary>
    public bool IsStudentsPlusFeatureAvailable
    {
        get
        {
            return _featureFlagService.HasFeature(DrateTo.TeacherStudio.Licensing.Features.StudentsPlusFeature) && _settingsService.IsStudentsPlusFeatureActive && _settingsService.MachineIsActivated && _settingsService.LastLicenseError == 0;
        }
    }
    public bool IsCoursesPlusFeatureAvailable
    {
        get
        {
            return _featureFlagService.HasFeature(DrateTo.TeacherStudio.Licensing.Features.CoursesPlusFeature) && _settingsService.IsCoursesPlusFeatureActive && _settingsService.MachineIsActivated && _settingsService.LastLicenseError == 0;
        }
    }
    public bool IsLessonsPlusFeatureAvailable
    {
        get
        {
            return _featureFlagService.HasFeature(DrateTo.TeacherStudio.Licensing.Features.LessonsPlusFeature) && _settingsService.IsLessonsPlusFeatureActive && _settingsService.MachineIsActivated && _settingsService.LastLicenseError == 0;
        }
    }

    /// <summary>
    /// Any 2xx reply counts as success, and the body is ignored. Only ApiException is caught, so
    /// transport failures propagate to the caller.
    /// </summary>
    public async Task<TeacherStudioLicenseActivationResponse> ActivateMachine(string name, string licenseKey)
    {
        if (!_networkService.IsNetworkAvailable())
        {
            return new TeacherStudioLicenseActivationResponse
            {
                IsSuccessful = false,
                ErrorMessage = Localization.Resources.NoInternetConnection,
                ErrorCode = HttpStatusCode.RequestTimeout
            };
        }

        // This MachineId must equal the one CheckLicense later compares against the stored file.
        var machineRequest = new MachineRequest
        {
            Email = name,
            LicenseKey = licenseKey,
            MachineId = _deviceService.GetMachineId(),
            OperatingSystem = _platformService.PlatformName
        };

        try
        {
            var response = await GetTeacherStudioLicenseApi().ActivateMachine(machineRequest);

            return new TeacherStudioLicenseActivationResponse
            {
                IsSuccessful = true
            };
        }
        catch (ApiException e)
        {
            return new TeacherStudioLicenseActivationResponse()
            {
                IsSuccessful = false,
                ErrorCode = e.StatusCode,
                ErrorMessage = e.Content
            };
        }
    }

    /// <summary>
    /// Same flow as activation, but OperatingSystem is not sent.
    /// </summary>
    public async Task<TeacherStudioLicenseActivationResponse> DeactivateMachine(string name, string licenseKey)
    {
        if (!_networkService.IsNetworkAvailable())
        {
            return new TeacherStudioLicenseActivationResponse
            {
                IsSuccessful = false,
                ErrorMessage = Localization.Resources.NoInternetConnection,
                ErrorCode = HttpStatusCode.RequestTimeout
            };
        }

        var machineRequest = new MachineRequest
        {
            Email = name,
            LicenseKey = licenseKey,
            MachineId = _deviceService.GetMachineId()
        };

        try
        {
            var response = await GetTeacherStudioLicenseApi().DeactivateMachine(machineRequest);

            return new TeacherStudioLicenseActivationResponse
            {
                IsSuccessful = true
            };
        }
        catch (ApiException e)
        {
            return new TeacherStudioLicenseActivationResponse()
            {
                IsSuccessful = false,
                ErrorCode = e.StatusCode,
                ErrorMessage = e.Content
            };
        }
    }

    /// <summary>
    /// Fetches a license for this machine and overwrites the local file. A non-success status maps
    /// to FileNotFound, and exceptions from the request itself are not caught.
    /// </summary>
    public async Task<LicenseCheckResponse> DownloadLicense(string email, string licenseKey)
    {
        if (!_networkService.IsNetworkAvailable())
        {
            return new LicenseCheckResponse
            {
                IsSuccessful = false,
                Error = LicenseError.NoNetworkConnectivity
            };
        }

        var licenseRequest = new MachineRequest
        {
            Email = email,
            LicenseKey = licenseKey,
            MachineId = _deviceService.GetMachineId()
        };

        // Returning HttpResponseMessage keeps Refit from throwing on error statuses, so the status
        // is checked below.
        var response = await GetTeacherStudioLicenseApi().GenerateLicense(licenseRequest.Email, licenseRequest.LicenseKey, licenseRequest.MachineId, _platformService.PlatformName);

        if (response.IsSuccessStatusCode)
        {
            // Tracking is turned off again only after a successful write. The failure path returns
            // while it is still on.
            _analyticsService.IsTrackingActive = true;

            PersonalLicense license;

            try
            {
                var content = await response.Content.ReadAsStringAsync();

                // Deserializing first means malformed JSON fails before the previous file is
                // replaced.
                license = JsonConvert.DeserializeObject<PersonalLicense>(content);
                var file = await (await _storageService.GetLocalFolder()).CreateFileAsync(licenseFilename, CreationCollisionOption.ReplaceExisting);

                // Empty content is still written, and CheckLicense later reports it as FileEmpty.
                if (string.IsNullOrEmpty(content))
                {
                    _analyticsService.TrackEvent("Empty License downloaded");
                }

                await file.WriteTextAsync(content);
            }
            catch (Exception e)
            {
                var properties = new Dictionary<string, string>
                {
                    { "Exception", e.GetType().ToString() },
                    { "Message", e.Message }
                };
                _analyticsService.TrackEvent("Exception during license download: ", properties);

                // Any parse or storage exception maps to FileCorrupt.
                return new LicenseCheckResponse { IsSuccessful = false, Error = LicenseError.FileCorrupt };
            }

            _analyticsService.IsTrackingActive = false;
            return new LicenseCheckResponse { IsSuccessful = true, License = license };
        }
        else
        {
            return new LicenseCheckResponse { IsSuccessful = false, Error = LicenseError.FileNotFound };
        }

    }
    
    /// <summary>
    /// Checks run in order, and the first failure wins: missing, empty, unparsable, hash mismatch,
    /// other machine, expired, cancelled, then a server-reported error.
    /// </summary>
    public async Task<LicenseCheckResponse> CheckLicense()
    {
        var folder = await _storageService.GetLocalFolder();
        IStorageFileWrapper ?licenseFile = null;

        try
        {
            var fileExists = await folder.FileExists(licenseFilename);
            if (!fileExists)
            {
                return LicenseCheckResponse.FromError(LicenseError.FileNotFound);
            }

            licenseFile = await folder.GetFileAsync(licenseFilename);
        }
        catch (FileNotFoundException)
        {
            // A FileNotFoundException from either the existence check or the open is reported as
            // FileNotFound.
            if (licenseFile == null)
            {
                return LicenseCheckResponse.FromError(LicenseError.FileNotFound);
            }
        }

        if (_platformService.IsUWP)
        {
            // On UWP a fixed 500 ms wait precedes reading the size.
            await Task.Delay((int)TimeSpan.FromMilliseconds(500).TotalMilliseconds);
        }

        if (await licenseFile.GetSizeAsync() == 0)
        {
            return LicenseCheckResponse.FromError(LicenseError.FileEmpty);
        }

        var licenseFileContent = await licenseFile.ReadTextAsync();
        PersonalLicense license;

        try
        {
            license = JsonConvert.DeserializeObject<PersonalLicense>(licenseFileContent);
        }
        catch (Exception)
        {
            return LicenseCheckResponse.FromError(LicenseError.FileCorrupt);
        }

        // Recomputes the hash without storing it. Any edited covered field, or a changed
        // ValidationSuffix, yields TamperedFile.
        if (license.GenerateValidationKey(false) != license.ValidationKey)
        {
            return LicenseCheckResponse.FromError(LicenseError.TamperedFile);
        }

        // A license file copied from another machine fails here.
        if (license.MachineId != _deviceService.GetMachineId())
        {
            return LicenseCheckResponse.FromError(LicenseError.MachineIdNotMatching);
        }

        // DateTime comparison ignores Kind, so the stored expiration is treated as UTC.
        if (DateTime.UtcNow > license.ExpirationDate)
        {
            return LicenseCheckResponse.FromError(LicenseError.Expired);
        }
            
        // A non-active license still passes unless it is Deleted with a cancellation before
        // today's UTC midnight. Paused and Unknown fall through. For example, a cancellation dated
        // day D at 00:00 passes on D and fails from D+1.
        if (!license.IsActive())
        {
            if (license.IsCancelledAt(DateTime.UtcNow.Date))
            {
                // Unlike the other failures, this keeps the license so callers can show its data.
                return LicenseCheckResponse.FromError(LicenseError.Inactive, license);
            }
        }
            
        // The server can embed its own error in the license. Its ErrorDescription is not carried
        // over.
        if (license.Error != LicenseError.None)
        {
            return LicenseCheckResponse.FromError(license.Error);
        }

        return new LicenseCheckResponse
        {
            IsSuccessful = true,
            License = license
        };
    }

    /// <summary>
    /// Best effort: every exception, including a missing file, is swallowed.
    /// </summary>
    public async Task DeleteLicense()
    {
        var folder = await _storageService.GetLocalFolder();
        try
        {
            var licenseFile = await folder.GetFileAsync(licenseFilename);
            await licenseFile?.DeleteAsync();
        }
        catch (Exception)
        {
        }  
    }

    /// <summary>
    /// A non-success status maps to NotFound and unreadable JSON to InternalServerError.
    /// ErrorMessage here is the exception message, not the response body as in activation.
    /// </summary>
    public async Task<TeacherStudioSubscriptionInfoResponse> GetSubscriptionInfo(string email, string licenseKey)
    {
        if (!_networkService.IsNetworkAvailable())
        {
            return new TeacherStudioSubscriptionInfoResponse
            {
                IsSuccessful = false,
                ErrorCode = HttpStatusCode.RequestTimeout
            };
        }

        var subscriptionInfoRequest = new SubscriptionInfoRequest();
        subscriptionInfoRequest.Email = email;
        subscriptionInfoRequest.LicenseKey = licenseKey;

        try
        {
            var response = await GetTeacherStudioLicenseApi().GetSubscriptionInfo(email, licenseKey);
            if (response.IsSuccessStatusCode)
            {
                SubscriptionInfo ?subscriptionInfo;

                try
                {
                    var str = await response.Content.ReadAsStringAsync();
                    subscriptionInfo = JsonConvert.DeserializeObject<SubscriptionInfo>(str);
                }
                catch (Exception)
                {
                    return new TeacherStudioSubscriptionInfoResponse
                    {
                        IsSuccessful = false,
                        ErrorCode = HttpStatusCode.InternalServerError
                    };
                }

                return new TeacherStudioSubscriptionInfoResponse
                {
                    IsSuccessful = true,
                    SubscriptionInfo = subscriptionInfo
                };
            }

            return new TeacherStudioSubscriptionInfoResponse
            {
                IsSuccessful = false,
                ErrorCode = HttpStatusCode.NotFound
            };
        }
        catch (ApiException e)
        {
            return new TeacherStudioSubscriptionInfoResponse
            {
                IsSuccessful = false,
                ErrorCode = e.StatusCode,
                ErrorMessage = e.Message
            };
        }       
    }
}
