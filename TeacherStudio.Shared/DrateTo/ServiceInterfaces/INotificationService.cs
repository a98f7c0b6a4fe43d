namespace DrateTo.ServiceInterfaces;

/// <summary>
/// System notifications, plain or with actions.
/// </summary>
public interface INotificationService
{
    void Show(string caption, string message, string channel = "", DateTimeOffset? expirationTime = null);
    void ShowInteractive(string caption, string message, Dictionary<string, QueryString> actions, string channel = "", string imageUri = "", DateTimeOffset? expirationTime = null);
    void ShowInteractiveWithTag(string caption, string message, Dictionary<string, QueryString> actions, string tag, string channel = "", string imageUri = "", DateTimeOffset? expirationTime = null);
    void RemoveNotification(string tag);
}

/// <summary>
/// The arguments a notification's action hands back, by name.
/// </summary>
public class QueryString : Dictionary<string, string>
{
}
