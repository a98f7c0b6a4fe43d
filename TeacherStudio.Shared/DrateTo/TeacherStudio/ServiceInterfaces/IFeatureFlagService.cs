namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IFeatureFlagService
{
    bool HasFeature(string feature);
}
