namespace DrateTo.TeacherStudio.Licensing;

/// <summary>
/// Pairs the email and license key for a subscription lookup.
/// </summary>
public class SubscriptionInfoRequest
{
    public string ?Email { get; set; }
    public string ?LicenseKey { get; set; }
}
