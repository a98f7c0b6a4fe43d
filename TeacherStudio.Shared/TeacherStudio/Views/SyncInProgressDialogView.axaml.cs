using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class SyncInProgressDialogView : UserControl
{
    public SyncInProgressDialogView()
    {
        // Only loads the controls declared in this view's markup.
        InitializeComponent();
    }
}
