using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;

namespace TeacherStudio.Controls;

/// <summary>
/// A page layout: the title with the top-right content and an add button (shown when AddCommand is
/// set) above the inner content.
/// </summary>
public class Page : UserControl
{
    public static readonly StyledProperty<string> TitleProperty =
        AvaloniaProperty.Register<Page, string>(nameof(Title));

    public static readonly StyledProperty<object> TopRightContentProperty =
        AvaloniaProperty.Register<Page, object>(nameof(TopRightContent));

    public static readonly StyledProperty<object> InnerContentProperty =
        AvaloniaProperty.Register<Page, object>(nameof(InnerContent));

    public static readonly StyledProperty<ICommand> AddCommandProperty =
        AvaloniaProperty.Register<Page, ICommand>(nameof(AddCommand));

    public Page()
    {
        var title = new TextBlock { FontSize = 24, Margin = new Thickness(10), VerticalAlignment = VerticalAlignment.Center };
        title[!TextBlock.TextProperty] = this[!TitleProperty];
        var topRight = new ContentControl { VerticalAlignment = VerticalAlignment.Center };
        topRight[!ContentProperty] = this[!TopRightContentProperty];
        var addButton = new Button { Content = "+", Margin = new Thickness(4, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center };
        addButton[!Button.CommandProperty] = this[!AddCommandProperty];
        addButton[!IsVisibleProperty] = new Binding(nameof(AddCommand)) { Source = this, Converter = ObjectConverters.IsNotNull };
        var header = new DockPanel();
        DockPanel.SetDock(addButton, Dock.Right);
        DockPanel.SetDock(topRight, Dock.Right);
        header.Children.Add(addButton);
        header.Children.Add(topRight);
        header.Children.Add(title);

        var inner = new ContentControl();
        inner[!ContentProperty] = this[!InnerContentProperty];
        Grid.SetRow(inner, 1);
        Content = new Grid { RowDefinitions = new RowDefinitions("Auto,*"), Children = { header, inner } };
    }

    public string Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public object TopRightContent
    {
        get => GetValue(TopRightContentProperty);
        set => SetValue(TopRightContentProperty, value);
    }

    public object InnerContent
    {
        get => GetValue(InnerContentProperty);
        set => SetValue(InnerContentProperty, value);
    }

    public ICommand AddCommand
    {
        get => GetValue(AddCommandProperty);
        set => SetValue(AddCommandProperty, value);
    }
}
