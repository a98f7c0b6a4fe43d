using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Util;
using DrateTo.ServiceInterfaces;

namespace DrateTo.Droid.Services
{
    /// <summary>
    /// Only the string value pair is written to logcat, with value1 as the tag. The other members
    /// either do nothing or throw.
    /// </summary>
    public class LogcatService : ILoggingService
    {
        public async Task Init(object externalLogger = null)
        {
        }

        public void LogException(string reason, Exception e)
        {
            throw new NotImplementedException();
        }

        public void LogException(Exception e)
        {
            throw new NotImplementedException();
        }

        public void LogMemberName([CallerMemberName] string memberName = "")
        {
            throw new NotImplementedException();
        }

        public void LogMessage(string message, LoggingLevel loggingLevel)
        {
            throw new NotImplementedException();
        }

        public void LogPageView(string name)
        {
            throw new NotImplementedException();
        }

        public void LogValuePair(string value1, int value2, LoggingLevel loggingLevel)
        {
        }

        public void LogValuePair(string value1, string value2, LoggingLevel loggingLevel)
        {
            Log.Info(value1, value2);
        }

        public Task SaveLog(string filename)
        {
            throw new NotImplementedException();
        }

        public Task SaveLog()
        {
            throw new NotImplementedException();
        }

        public void SaveLogWait(string filename)
        {
            throw new NotImplementedException();
        }

        public void TrackEvent(string eventName)
        {
        }
    }
}
