using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using System.Threading.Tasks;

namespace TeacherStudio.Services;

/// <summary>
/// Flyouts are shown as content dialogs, so the element a flyout would anchor to is never used.
/// </summary>
public class AvaloniaFlyoutService : IFlyoutService
{
    private readonly IContentDialogService _contentDialogService;

    public AvaloniaFlyoutService(IContentDialogService contentDialogService)
    {
        this._contentDialogService = contentDialogService;
    }
    
    public async void ShowFlyout(object frameworkElement, object dataContext,
        string template, string title = "", System.Action onClosed = null)
    {
        // The dialog is awaited so that onClosed runs once it has closed.
        try
        {
            await ShowFlyoutAsync(null, dataContext, template, title);
        }
        finally
        {
            onClosed?.Invoke();
        }
    }

    public async Task ShowFlyoutAsync(object frameworkElement, object dataContext, string template, string title = "")
    {
        await _contentDialogService.ShowAsync(dataContext, title, template, DrateTo.TeacherStudio.Localization.Resources.Close, null);
    }

    public bool CloseFlyout(DialogResult dialogResult)
    {
        // Passing false lets a dialog created to ignore back presses stay open; the method still
        // reports true.
        _contentDialogService.Cancel(false);
        return true;
    }
}
