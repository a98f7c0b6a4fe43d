using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    /// <summary>
    /// Calling is not available here; Call always throws.
    /// </summary>
    public class CallService : ICallService
    {
        public async Task Call(string name, string number)
        {
            throw new NotImplementedException();
        }
    }
}
