namespace DrateTo.TeacherStudio.Licensing;

public static class LicensingConstants
{
    /// <summary>
    /// Appended last to the validation hash input, so changing it invalidates every stored license
    /// file.
    /// </summary>
    public const string ValidationSuffix = "VALIDATION_SUFFIX_PLACEHOLDER";
}
