using DrateTo.TeacherStudio.ServiceInterfaces;
using System.Threading.Tasks;

namespace Core.Services;

public class NoAutoUpdater : IAutoUpdater
{
    /// <summary>
    /// Nothing to set up; the icon is ignored.
    /// </summary>
    public void Init(object icon)
    {
        // no support
    }

    /// <summary>
    /// Completes at once without checking anything.
    /// </summary>
    public Task CheckForUpdate()
    {
        return Task.CompletedTask;
    }
}
