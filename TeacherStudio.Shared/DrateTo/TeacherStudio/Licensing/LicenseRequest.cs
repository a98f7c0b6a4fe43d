namespace DrateTo.TeacherStudio.Licensing;

public class LicenseRequest
{
    public string ?Email { get; set; }
    public string ?LicenseKey { get; set; }
    public string ?OperatingSystem { get; set; }

    /// <summary>
    /// OperatingSystem is optional; only Email and LicenseKey must be non-empty.
    /// </summary>
    public virtual bool IsValid()
    {
        var result = !String.IsNullOrEmpty(Email) && !String.IsNullOrEmpty(LicenseKey);
        return result;
    }
}
