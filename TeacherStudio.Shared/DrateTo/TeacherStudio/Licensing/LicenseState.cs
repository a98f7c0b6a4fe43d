namespace DrateTo.TeacherStudio.Licensing;

/// <summary>
/// Only Active passes IsActive, and Deleted marks a cancellation. Member names feed the validation
/// hash.
/// </summary>
public enum LicenseState
{
    Unknown,
    Active,
    Paused,
    Deleted
}
