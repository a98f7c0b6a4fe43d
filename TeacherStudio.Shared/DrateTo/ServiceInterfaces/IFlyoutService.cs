namespace DrateTo.ServiceInterfaces;

/// <summary>
/// Shows a view model with its template next to an element.
/// </summary>
public interface IFlyoutService
{
    Task ShowFlyoutAsync(object frameworkElement, object dataContext, string template, string title = "");
    bool CloseFlyout(DialogResult dialogResult);
}
