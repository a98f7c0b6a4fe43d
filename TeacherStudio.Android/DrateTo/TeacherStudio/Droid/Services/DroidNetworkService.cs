using System.Linq;
using DrateTo.ServiceInterfaces;
using Microsoft.Maui.Networking;

namespace DrateTo.TeacherStudio.Droid.Services
{
    public class DroidNetworkService : INetworkService
    {
        /// <summary>
        /// Only ConstrainedInternet counts as metered, so full Internet access always reports
        /// false.
        /// </summary>
        public bool IsMeteredConnection()
        {
            return Connectivity.Current.NetworkAccess == NetworkAccess.ConstrainedInternet;
        }

        public bool IsNetworkAvailable()
        {
            // Only full Internet access counts, so constrained, local or unknown access all report
            // false.
            return Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
        }

        public bool IsWifiConnection()
        {
            return Connectivity.Current.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
        }
    }
}
