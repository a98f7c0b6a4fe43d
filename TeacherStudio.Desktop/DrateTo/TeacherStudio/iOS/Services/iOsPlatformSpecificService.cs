using System.Threading.Tasks;
using Foundation;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.iOS.Services
{
    public class iOsPlatformSpecificService : IPlatformSpecificService
    {
        /// <summary>
        /// This method does nothing on iOS and completes immediately.
        /// </summary>
        public Task AndroidOpenFile()
        {
            return Task.CompletedTask;
        }
    }
}
