/*
 * User control holding a caption and an icon string as styled properties that styles or bindings
 * can set.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace TeacherStudio.Controls;

public partial class BottomAppBarButton : UserControl
{
    /// <summary>
    /// Until a value is set, Text reads as the literal "Default".
    /// </summary>
    public static readonly StyledProperty<string> TextProperty =
    AvaloniaProperty.Register<BottomAppBarButton, string>(nameof(Text), "Default");
    /// <summary>
    /// The default icon is a single escaped Unicode character rather than readable text.
    /// </summary>
    public static readonly StyledProperty<string> IconProperty =
    AvaloniaProperty.Register<BottomAppBarButton, string>(nameof(Icon), "\uE897");
    public BottomAppBarButton()
    {
        InitializeComponent();
    }

    public string Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
    public string Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }
}
