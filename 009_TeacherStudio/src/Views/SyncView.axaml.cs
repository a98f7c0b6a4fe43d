using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class SyncView : UserControl
{
    public SyncView()
    {
        InitializeComponent();
    }
}
