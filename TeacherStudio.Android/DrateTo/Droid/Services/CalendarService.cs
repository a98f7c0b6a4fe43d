using System;
using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    public class CalendarService : ICalendarService
    {
        private ILauncherService _launcherService;

        public CalendarService(ILauncherService launcherService)
        {
            _launcherService = launcherService;
        }

        /// <summary>
        /// Opens the system calendar at the given moment through a content URI in epoch
        /// milliseconds.
        /// </summary>
        public async Task ShowAppointment(DateTime dateTime)
        {
            // The epoch is UTC and subtraction ignores Kind, so dateTime is converted to UTC
            // first.
            var unixDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var timespan = dateTime.ToUniversalTime() - unixDate;

            // TotalMilliseconds is a double and may carry a fraction, e.g. 1.5 ms renders as "1.5"
            // in the path.
            await _launcherService.LaunchUriAsync(new Uri($"content://com.android.calendar/time/{timespan.TotalMilliseconds}"));
        }
    }
}
