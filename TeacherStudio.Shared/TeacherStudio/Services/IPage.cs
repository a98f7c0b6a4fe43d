using System.Threading.Tasks;

namespace TeacherStudio.Services;

/// <summary>
/// Pages receive the navigation parameter in Init before they are shown. Reinit runs when a page
/// becomes visible again after a GoBack, and does nothing unless overridden.
/// </summary>
public interface IPage
{
    Task Init(object parameter);
    
    public Task Reinit()
    {
        return Task.CompletedTask;
    }
}
