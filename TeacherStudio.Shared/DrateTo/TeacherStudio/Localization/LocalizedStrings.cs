namespace DrateTo.TeacherStudio.Localization
{
    /// <summary>
    /// Registered as a singleton in IoC; the views and view models read the texts through
    /// LocalizedResourcesInstance.
    /// </summary>
    public class LocalizedStrings
    {
        public static ResourcesInstance LocalizedResourcesInstance => ResourcesInstance.Instance;
    }
}
