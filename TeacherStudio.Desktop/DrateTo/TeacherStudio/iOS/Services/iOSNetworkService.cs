using System.Net.NetworkInformation;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.iOS.Services
{
    public class iOSNetworkService : INetworkService
    {
        public bool IsNetworkAvailable()
        {
            // True when any network interface is up; it does not show that a given server can be
            // reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
