using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;

namespace TeacherStudio.Controls;

/// <summary>
/// A toggle button showing a glyph of the FluentIconFont resource and a caption.
/// </summary>
public class IconToggleButton : ToggleButton
{
    public static readonly StyledProperty<string> IconProperty =
        AvaloniaProperty.Register<IconToggleButton, string>(nameof(Icon));

    public static readonly StyledProperty<string> TextProperty =
        AvaloniaProperty.Register<IconToggleButton, string>(nameof(Text));

    protected override Type StyleKeyOverride => typeof(ToggleButton);

    public IconToggleButton()
    {
        var icon = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        icon[!TextBlock.TextProperty] = this[!IconProperty];
        icon[!TextBlock.FontFamilyProperty] = new DynamicResourceExtension("FluentIconFont");
        var text = new TextBlock { Margin = new Thickness(5, 0, 0, 0) };
        text[!TextBlock.TextProperty] = this[!TextProperty];
        Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { icon, text } };
    }

    public string Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public string Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
}
