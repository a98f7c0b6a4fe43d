using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace TeacherStudio.Controls;

/// <summary>
/// An icon glyph (FluentIconFont) with a small modifier character at its lower right, such as "?"
/// for not excused or "E" for excused.
/// </summary>
public class ModifiedIconControl : UserControl
{
    public static readonly StyledProperty<string> IconProperty =
        AvaloniaProperty.Register<ModifiedIconControl, string>(nameof(Icon));

    public static readonly StyledProperty<string> ModifierIconProperty =
        AvaloniaProperty.Register<ModifiedIconControl, string>(nameof(ModifierIcon));

    public static readonly StyledProperty<bool> ShowModifierProperty =
        AvaloniaProperty.Register<ModifiedIconControl, bool>(nameof(ShowModifier));

    public ModifiedIconControl()
    {
        var icon = new TextBlock { Margin = new Thickness(0), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        icon[!TextBlock.TextProperty] = this[!IconProperty];
        icon.Bind(TextBlock.FontFamilyProperty, this.GetResourceObservable("FluentIconFont"));
        var modifier = new TextBlock { FontSize = 10, Margin = new Thickness(0), FontWeight = FontWeight.Bold, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom };
        modifier[!TextBlock.TextProperty] = this[!ModifierIconProperty];
        modifier[!IsVisibleProperty] = this[!ShowModifierProperty];
        Content = new Grid { Children = { icon, modifier } };
    }

    public string Icon
    {
        get => GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public string ModifierIcon
    {
        get => GetValue(ModifierIconProperty);
        set => SetValue(ModifierIconProperty, value);
    }

    public bool ShowModifier
    {
        get => GetValue(ShowModifierProperty);
        set => SetValue(ShowModifierProperty, value);
    }
}
