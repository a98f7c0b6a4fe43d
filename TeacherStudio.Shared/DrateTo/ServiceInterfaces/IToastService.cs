namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Short notices that disappear by themselves; onClick runs when the notice is tapped.
/// </summary>
public interface IToastService
{
    void Show(string title, string message = "", ToastDuration duration = ToastDuration.Short, Action? onClick = null);
}

public enum ToastDuration
{
    Short,
    Long,
}
