using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Services
{
    /// <summary>
    /// Searches the place in Apple Maps.
    /// </summary>
    public class MapService : IMapService
    {
        private readonly ILauncherService _launcherService;

        public MapService(ILauncherService launcherService)
        {
            _launcherService = launcherService;
        }

        public async Task Search(string location)
        {
            // The location is escaped so spaces, '&' and '#' stay inside the q parameter instead
            // of ending it.
            await _launcherService.LaunchUriAsync(new Uri("https://maps.apple.com/?q=" + Uri.EscapeDataString(location)));
        }
    }
}
