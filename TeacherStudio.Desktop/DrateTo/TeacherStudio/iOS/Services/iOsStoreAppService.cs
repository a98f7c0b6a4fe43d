using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.iOS.Services
{
    public class iOsStoreAppService : IStoreAppService
    {
        private ILauncherService _launcherService;
        private IPackageService _packageService;

        public iOsStoreAppService(ILauncherService launcherService, IPackageService packageService)
        {
            _launcherService = launcherService;
            _packageService = packageService;
        }

        /// <summary>
        /// Opens the app's review page in the App Store.
        /// </summary>
        public async Task LaunchReviewPage()
        {
            // The package family name is appended as the App Store id without escaping, so it has
            // to be URL-safe or the Uri constructor throws.
            await _launcherService.LaunchUriAsync(new Uri("https://apps.apple.com/app/id" + _packageService.FamilyName + "?action=write-review"));
        }
    }
}
