using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using System.Threading.Tasks;

namespace TeacherStudio.Services;

public class AvaloniaMessageBoxService : IMessageBoxService
{
    private readonly IContentDialogService _contentDialogService;

    public AvaloniaMessageBoxService(IContentDialogService contentDialogService)
    {
        _contentDialogService = contentDialogService;
    }

    /// <summary>
    /// A plain OK box always maps to OK. For the two-button boxes the confirm button maps to OK or
    /// Yes and the other to Cancel or No. Any unmatched value falls through to None.
    /// </summary>
    private MessagingResult ToMessagingResult(DialogResult dialogResult, MessagingButtons buttons)
    {
        switch (buttons)
        {
            case MessagingButtons.OK:
                return MessagingResult.OK;
            case MessagingButtons.OKCancel:
                switch (dialogResult)
                {
                    case DialogResult.None:
                        return MessagingResult.None;
                    case DialogResult.Primary:
                        return MessagingResult.OK;
                    case DialogResult.Secondary:
                        return MessagingResult.Cancel;
                }
                break;
            case MessagingButtons.YesNo:
                switch (dialogResult)
                {
                    case DialogResult.None:
                        return MessagingResult.None;
                    case DialogResult.Primary:
                        return MessagingResult.Yes;
                    case DialogResult.Secondary:
                        return MessagingResult.No;
                }
                break;
        }
        return MessagingResult.None;
    }
    
    public async Task<MessagingResult> ShowAsync(string message, string title)
    {
        await _contentDialogService.ShowInformationDialog(title, message, "OK");
        return MessagingResult.OK;
    }

    public async Task<MessagingResult> ShowAsync(string message, string title, MessagingButtons buttons)
    {
        var dialogResult = DialogResult.None;
        switch (buttons)
        {
            case MessagingButtons.OK:
                // A single-button message reuses the information dialog, so the result is OK
                // whatever way it was closed.
                return await ShowAsync(message, title);
            case MessagingButtons.OKCancel:
                // The OK label is a literal, while the other button labels come from localized
                // resources.
                dialogResult = await _contentDialogService.ShowConfirmationDialog(title, message, "OK", Resources.Cancel);
                break;
            case MessagingButtons.YesNo:
                dialogResult = await _contentDialogService.ShowConfirmationDialog(title, message, Resources.Yes, Resources.No);
                break;
        }
        return ToMessagingResult(dialogResult, buttons);
    }

    public void Cancel()
    {
        // Forced, so even a dialog created to ignore back presses is closed.
        _contentDialogService.Cancel(true);
    }
}
