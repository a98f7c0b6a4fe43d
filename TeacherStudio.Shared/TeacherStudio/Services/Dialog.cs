using DrateTo.ServiceInterfaces;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Avalonia.Controls;

namespace TeacherStudio.Services;

/// <summary>
/// Wraps a one-shot result. The first Finish completes Show, and any later Finish or Cancel call
/// throws because the result is already set.
/// </summary>
public class Dialog
{
    private string _template;
    private bool _preventClosingOnBackPressed;
    TaskCompletionSource<DialogResult> _taskCompletionSource;

    public Dialog(bool preventClosingOnBackPressed)
    {
        _preventClosingOnBackPressed = preventClosingOnBackPressed;
        _taskCompletionSource = new TaskCompletionSource<DialogResult>();
    }

    public void Finish(DialogResult dialogResult)
    {
        _taskCompletionSource.SetResult(dialogResult);
    }
    
    public async Task<DialogResult> Show()
    {
        var r = await _taskCompletionSource.Task;
        return r;
    }

    public void Cancel(bool force = false)
    {
        // Back presses are ignored for dialogs created with preventClosingOnBackPressed, unless
        // the caller forces the cancel.
        if (!_preventClosingOnBackPressed|| force)
        {
            if (_taskCompletionSource != null)
            {
                this.Finish(DialogResult.Cancel);
            }
        }        
    }
}
