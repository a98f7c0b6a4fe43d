namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// The store's in-app purchases.
/// </summary>
public interface ILicenseService
{
    Task<bool> HasLicense(string feature);
    Task<LicenseResponse> RequestProductPurchaseAsync(string feature);
}

/// <summary>
/// None is the first member, so a default LicenseResponse reads as None.
/// </summary>
public enum LicenseResponse
{
    None,
    Success,
    Pending,
    Purchased,
    Failed,
}
