namespace DrateTo.ServiceInterfaces;

/// <summary>
/// The int values are stored in the settings (CloudProvider, CalendarProvider).
/// </summary>
public enum CloudProvider
{
    Microsoft,
    Google,
    NewGoogle,
    WebDav
}

public interface ICloudProvider
{
    CloudProvider CloudProvider { get; }
    string DisplayName { get; }
    string AccountDisplayName { get; }
}
