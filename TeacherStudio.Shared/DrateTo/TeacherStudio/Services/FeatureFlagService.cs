using DrateTo.TeacherStudio.Licensing;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services;

/// <summary>
/// The Plus features are released. Whether a user may use one is still decided by the licence
/// (TeacherStudioLicenseService checks the flag and the licence together).
/// </summary>
public class FeatureFlagService : IFeatureFlagService
{
    private static readonly HashSet<string> _features =
        [Features.StudentsPlusFeature, Features.CoursesPlusFeature, Features.LessonsPlusFeature];

    public bool HasFeature(string feature)
    {
        return _features.Contains(feature);
    }
}
