namespace DrateTo.TeacherStudio.Licensing;

using System.Threading.Tasks;

/// <summary>
/// Activation, deactivation, download and subscription lookup call the server. The implementation
/// of CheckLicense reads only the locally stored file.
/// </summary>
public interface ITeacherStudioLicenseService
{
    Task<TeacherStudioLicenseActivationResponse> ActivateMachine(string name, string licenseKey);

    Task<TeacherStudioLicenseActivationResponse> DeactivateMachine(string name, string licenseKey);

    Task<LicenseCheckResponse> DownloadLicense(string name, string licenseKey);

    Task<LicenseCheckResponse> CheckLicense();

    Task<TeacherStudioSubscriptionInfoResponse> GetSubscriptionInfo(string email, string licenseKey);

    Task DeleteLicense();

    /// <summary>
    /// In the implementation these read settings and feature flags, not the license file.
    /// </summary>
    bool IsStudentsPlusFeatureAvailable { get; }
    bool IsCoursesPlusFeatureAvailable { get; }
    bool IsLessonsPlusFeatureAvailable { get; }
}
