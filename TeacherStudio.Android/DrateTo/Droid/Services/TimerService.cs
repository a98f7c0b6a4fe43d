using System;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    /// <summary>
    /// Creating a timer always throws, so Android callers must not rely on it.
    /// </summary>
    public class TimerService : ITimerService
    {
        public IDispatcherTimer CreateDispatcherTimer()
        {
            throw new NotImplementedException();
        }
    }
}
