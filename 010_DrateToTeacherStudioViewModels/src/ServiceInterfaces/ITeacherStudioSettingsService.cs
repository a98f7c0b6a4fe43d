namespace DrateTo.TeacherStudio.ServiceInterfaces;

/// <summary>
/// The app's stored settings, each read and written as a property.
/// </summary>
public interface ITeacherStudioSettingsService
{
    bool IsStudentsPlusFeatureActive { get; set; }
    bool IsCoursesPlusFeatureActive { get; set; }
    bool IsLessonsPlusFeatureActive { get; set; }
    bool MachineIsActivated { get; set; }

    /// <summary>
    /// The int value of the LicenseError of the last licence check; 0 is none.
    /// </summary>
    int LastLicenseError { get; set; }
}
