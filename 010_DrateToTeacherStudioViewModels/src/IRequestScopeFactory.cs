namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Creates the view models; its Create methods come with the view models.
/// </summary>
public interface IRequestScopeFactory
{
}
