using System.Windows.Input;

namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Shows a view model in a dialog with its template; the members here are those the backup
/// service calls.
/// </summary>
public interface IContentDialogService
{
    Task<DialogResult> ShowAsync(object dataContext, string title, string template, string primaryButtonText, ICommand primaryButtonCommand, string secondaryButtonText, ICommand secondaryButtonCommand, object primaryButtonCommandParameter = null!, ICommand tertiaryButtonCommand = null!, string tertiaryButtonText = "", bool stayOpenOnPrimaryCommand = false, bool preventClosingOnBackPressed = false, double? maxWidth = null);

    /// <summary>
    /// The index of the chosen entry, -1 when the dialog was cancelled.
    /// </summary>
    Task<int> ShowSelectionDialog(string title, string submitText, List<string> entries);

    /// <summary>
    /// Closes the open dialog.
    /// </summary>
    void Cancel(bool force = false);
}

public enum DialogResult
{
    None,
    OK,
    Cancel,
    Primary,
    Secondary,
    Tertiary,
    Yes,
}
