using System.Collections.Generic;
using DrateTo.ServiceInterfaces;

namespace DrateTo.TeacherStudio.Services
{
    /// <summary>
    /// Implements the tracking interface, but both TrackEvent overloads do nothing whether or not
    /// tracking is active.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        public AnalyticsService()
        {
        }

        public bool IsTrackingActive { get; set; }

        public void TrackEvent(string name) {
            if (IsTrackingActive) {}
        }

        public void TrackEvent(string name, Dictionary<string, string> properties) {
            if (IsTrackingActive) {}
        }
    }
}
