namespace DrateTo.TeacherStudio.Licensing;

using Refit;
using System.Net.Http;

/// <summary>
/// Refit interface. Each route carries its own code query parameter, and the braces in a template
/// are filled from the method arguments.
/// </summary>
public interface ITeacherStudioLicenseApi
{
    [Post("/api/ActivateMachine?code=ACTIVATE_MACHINE_FUNCTION_KEY")]
    Task<string> ActivateMachine([Body] DrateTo.TeacherStudio.Licensing.MachineRequest machineRequest);

    [Post("/api/DeactivateMachine?code=DEACTIVATE_MACHINE_FUNCTION_KEY")]
    Task<string> DeactivateMachine([Body] DrateTo.TeacherStudio.Licensing.MachineRequest machineRequest);

    /// <summary>
    /// Email and license key travel in the query string, not in a body.
    /// </summary>
    [Get("/api/GetSubscriptionInfo?code=GET_SUBSCRIPTION_INFO_FUNCTION_KEY&Email={email}&LicenseKey={licenseKey}")]
    Task<HttpResponseMessage> GetSubscriptionInfo(string email, string licenseKey);

    [Get("/api/GenerateLicense?code=GENERATE_LICENSE_FUNCTION_KEY&name={Name}&LicenseKey={licenseKey}&MachineId={machineId}&OperatingSystem={os}")]
    Task<HttpResponseMessage> GenerateLicense(string name, string licenseKey, string machineId, string os);
}
