using System.Windows.Input;

namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Shows a view model in a dialog with its template.
/// </summary>
public interface IContentDialogService
{
    /// <summary>
    /// A dialog with the primary button only.
    /// </summary>
    Task<DialogResult> ShowAsync(object dataContext, string title, string template, string primaryButtonText, ICommand primaryButtonCommand, bool preventClosingOnBackPressed = false);

    Task<DialogResult> ShowAsync(object dataContext, string title, string template, string primaryButtonText, ICommand primaryButtonCommand, string secondaryButtonText, ICommand secondaryButtonCommand = null!, object primaryButtonCommandParameter = null!, ICommand tertiaryButtonCommand = null!, string tertiaryButtonText = "", bool stayOpenOnPrimaryCommand = false, bool preventClosingOnBackPressed = false, double? maxWidth = null);

    /// <summary>
    /// The index of the chosen entry, -1 when the dialog was cancelled.
    /// </summary>
    Task<int> ShowSelectionDialog(string title, string submitText, List<string> entries);

    /// <summary>
    /// The view model names its title, template and buttons.
    /// </summary>
    Task<DialogResult> ShowAsync(IContentDialogViewModel contentDialogViewModel);

    Task<DialogResult> ShowConfirmationDialog(string title, string text, string submitText, string cancelText);

    /// <summary>
    /// The result with the entered text.
    /// </summary>
    Task<(DialogResult, string)> ShowInputTextDialog(string title, string watermark, string submitText, string cancelText, bool multiline, string initialText = "");

    /// <summary>
    /// A dialog without buttons that stays until Cancel closes it.
    /// </summary>
    Task ShowProgressDialog(string title);

    Task ShowInformationDialog(string title, string text, string submitText);

    bool IsDialogOpen();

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

/// <summary>
/// A dialog's content that names its own title, template and buttons.
/// </summary>
public interface IContentDialogViewModel
{
    string Title { get; }
    string DataTemplate { get; }
    string PrimaryButtonText { get; }
    ICommand PrimaryButtonCommand { get; }
    string SecondaryButtonText { get; }
    ICommand? SecondaryButtonCommand { get; }
    string TertiaryButtonText { get; }
    ICommand? TertiaryButtonCommand { get; }
}

/// <summary>
/// The button that Enter triggers.
/// </summary>
public enum ContentDialogButton
{
    Primary,
    Close,
}
