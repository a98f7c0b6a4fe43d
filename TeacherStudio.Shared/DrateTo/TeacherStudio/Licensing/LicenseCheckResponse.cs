namespace DrateTo.TeacherStudio.Licensing;

public class LicenseCheckResponse
{
    public bool IsSuccessful { get; set; }
    public LicenseError Error { get; set; }
    public PersonalLicense ?License { get; set; }

    /// <summary>
    /// Builds a failed result. Pass the license only when callers still need its data, as with
    /// Inactive.
    /// </summary>
    public static LicenseCheckResponse FromError(LicenseError error, PersonalLicense ?license = null)
    {
        var result = new LicenseCheckResponse()
        {
            IsSuccessful = false,
            Error = error,
            License = license
        };

        return result;
    }
}
