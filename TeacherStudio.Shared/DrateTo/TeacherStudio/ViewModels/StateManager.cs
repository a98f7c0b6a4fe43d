namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered by IoC as a singleton; no code calls a member of it.
/// </summary>
public class StateManager
{
}
