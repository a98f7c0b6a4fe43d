using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.XamarinForms.Services
{
    public class TimerService : ITimerService
    {
        public IDispatcherTimer CreateDispatcherTimer()
        {
            // Callers get null here and must check for it before using the timer.
            return null;
        }
    }
}
