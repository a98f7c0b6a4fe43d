using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.XamarinForms.Services;

namespace DrateTo.Droid.Services;

/// <summary>
/// Android variant of the web authentication service; navigation, platform and launcher services
/// are handed to the base class.
/// </summary>
public class AndroidWebAuthenticationService :WebAuthenticationService
{
    private IDispatcherService _dispatcherService;
    private ILauncherService _launcherService;

    public AndroidWebAuthenticationService(INavigationService navigationService, IPlatformService platformService,
        IDispatcherService dispatcherService, ILauncherService launcherService)
        :base(navigationService, platformService, launcherService)
    {
        // The dispatcher is kept on this class; the base constructor does not receive it.
        _dispatcherService = dispatcherService;
    }

}
