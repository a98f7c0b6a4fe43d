namespace DrateTo.ServiceInterfaces;

public interface IMessageBoxService
{
    /// <summary>
    /// A box with an OK button only.
    /// </summary>
    Task<MessagingResult> ShowAsync(string message, string title);
    Task<MessagingResult> ShowAsync(string message, string title, MessagingButtons buttons);
}

public enum MessagingButtons
{
    OK,
    OKCancel,
    YesNo,
}

public enum MessagingResult
{
    None,
    OK,
    Cancel,
    Yes,
    No,
}
