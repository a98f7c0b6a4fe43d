using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace TeacherStudio.Controls;

/// <summary>
/// The hint shown in place of an empty list.
/// </summary>
public class EmptyControl : UserControl
{
    public static readonly StyledProperty<string> HeaderProperty =
        AvaloniaProperty.Register<EmptyControl, string>(nameof(Header));

    public EmptyControl()
    {
        var header = new TextBlock { Opacity = 0.6, Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center };
        header[!TextBlock.TextProperty] = this[!HeaderProperty];
        Content = header;
    }

    public string Header
    {
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }
}
