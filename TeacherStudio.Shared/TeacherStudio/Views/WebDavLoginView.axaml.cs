using Avalonia.Controls;

namespace TeacherStudio.Views;

public partial class WebDavLoginView : UserControl
{
    public WebDavLoginView()
    {
        // Only loads the controls declared in this view's markup.
        InitializeComponent();
    }
}
