namespace DrateTo.TeacherApp.ViewModels;

/// <summary>
/// Registered by IoC; no code calls a member of it.
/// </summary>
public class LegacyViewModelsHelper
{
}
