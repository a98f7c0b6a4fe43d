using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    /// <summary>
    /// Declares no members of its own; it only provides ILocalizationService on the desktop.
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
    }
}
