/*
 * Exposes an image and an initials string as styled properties, so styles or bindings can set
 * them. It also keeps the named AvatarImage element clipped to an ellipse the size of the control.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media.Imaging;
using Avalonia.Media;

namespace TeacherStudio.Controls;

public partial class AvatarControl : UserControl
{
    public static readonly StyledProperty<IImage?> ImageSourceProperty =
     AvaloniaProperty.Register<AvatarControl, IImage?>(nameof(ImageSource));

    /// <summary>
    /// Initials defaults to an empty string rather than null, so readers of the property never get
    /// null unless it is set to null.
    /// </summary>
    public static readonly StyledProperty<string> InitialsProperty =
    AvaloniaProperty.Register<AvatarControl, string>(nameof(Initials), string.Empty);
    public AvatarControl()
    {
        InitializeComponent();
    }

    protected override void OnSizeChanged(SizeChangedEventArgs e)
    {
        base.OnSizeChanged(e);

        // The clip is rebuilt on every resize because the geometry holds fixed dimensions. For
        // example, a 40 by 40 control gets a circle and a 60 by 40 control gets an oval.
        AvatarImage.Clip = new EllipseGeometry(new Rect(0, 0, e.NewSize.Width, e.NewSize.Height));
    }

    public IImage? ImageSource
    {
        get => GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }
    
    public string Initials
    {
        get => GetValue(InitialsProperty);
        set => SetValue(InitialsProperty, value);
    }
}
