using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace TeacherStudio.Views;

/// <summary>
/// The desktop window; it holds the shell.
/// </summary>
public partial class MainWindow : Window
{
    private bool _uploadedOnClose;

    public MainWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// With auto sync on, the window stays open until the last changes are uploaded (or a running
    /// sync ends).
    /// </summary>
    protected override async void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        if (_uploadedOnClose)
        {
            return;
        }
        _uploadedOnClose = true;
        var upload = IoC.GetService<IAutoSyncService>().EnsureAutoSyncUploadOnClose(true);
        if (upload.IsCompleted)
        {
            return;
        }
        e.Cancel = true;
        await upload;
        Close();
    }
}
