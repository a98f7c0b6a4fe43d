using System;
using System.Threading.Tasks;
using Android.Content;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Droid.Services
{
    public class AndroidStoreAppService : IStoreAppService
    {
        private ILauncherService _launcherService;
        private IPackageService _packageService;

        public AndroidStoreAppService(ILauncherService launcherService, IPackageService packageService)
        {
            _launcherService = launcherService;
            _packageService = packageService;
        }

        public async Task LaunchReviewPage()
        {
            var packageName = _packageService.FamilyName;

            try
            {
                await _launcherService.LaunchUriAsync (new System.Uri ("market://details?id=" + packageName));
            }
            catch (ActivityNotFoundException exc)
            {
                await _launcherService.LaunchUriAsync (new System.Uri ("http://play.google.com/store/apps/details?id=" + packageName));
            }
        }
    }
}
