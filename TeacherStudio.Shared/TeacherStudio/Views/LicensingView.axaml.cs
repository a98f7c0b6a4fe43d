using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class LicensingView : UserControl
{
    public LicensingView()
    {
        // Only loads the controls declared in this view's markup.
        InitializeComponent();
    }
}
