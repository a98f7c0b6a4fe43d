namespace DrateTo.TeacherStudio.Models;

public static class Licensed
{
    public enum Licenses
    {
        Unlimited = 1,
    }
}

/// <summary>
/// A licence held by this database, under the store's product id.
/// </summary>
public class License : Model
{
    public License()
    {
    }

    public License(string licenseId, Licensed.Licenses licenseType)
    {
        this.licenseId = licenseId;
        this.licenseType = (int)licenseType;
    }

    public string licenseId { get; set; }

    /// <summary>
    /// The int value of Licensed.Licenses.
    /// </summary>
    public int licenseType { get; set; }
}
