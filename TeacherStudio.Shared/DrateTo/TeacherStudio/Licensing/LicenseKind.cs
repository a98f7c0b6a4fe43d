namespace DrateTo.TeacherStudio.Licensing;

/// <summary>
/// The member name, not its number, goes into the validation hash.
/// </summary>
public enum LicenseKind
{
    Personal,
    Trainee,
    School
}
