namespace DrateTo.ServiceInterfaces;

public interface IAnalyticsService
{
    bool IsTrackingActive { get; set; }
    void TrackEvent(string name);
    void TrackEvent(string name, Dictionary<string, string> properties);
}
