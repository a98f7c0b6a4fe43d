using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using CommunityToolkit.Mvvm.Input;

namespace TeacherStudio.Controls;
using Avalonia = global::Avalonia;

class HandleClickButton : Button
{
    /// <summary>
    /// This reuses the stock Button styles and template.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Button);
    private void HandleClickButton_Tapped(object sender, Avalonia.Input.TappedEventArgs e)
    {
        e.Handled = true;
    }
}

public class IconButtonMenuFlyout: MenuFlyout
{
    public IconButtonMenuFlyout() { }
}

public class IconTextButton : IconButton
{
    private Grid _grid;
    private TextBlock _textBlock;

    public IconTextButton() { }
    protected override TextBlock GetIconTextBlock()
    {
        var textBlock = base.GetIconTextBlock();
        textBlock.Margin = new Avalonia.Thickness(0, 0, 5, 0);
        return textBlock;
    }
    private bool _isSettingContent = false;
    protected override void SetContent()
    {
        // This guard stops re-entry while the grid is being built. Without it, the nested call
        // would find _grid still null and build a second grid, trying to add the same text blocks
        // to two parents.
        if(_isSettingContent) return;
        _isSettingContent = true;
        if (_grid == null)
        {
            // The icon column sizes to its glyph, and the star column gives the caption the
            // remaining width so it can wrap.
            _grid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitions()
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star)
                    }
            };
            GetIconTextBlock().SetValue(Grid.ColumnProperty, 0); // Set the column for the icon text block
            _grid.Children.Add(GetIconTextBlock());
            GetTextBlock().SetValue(Grid.ColumnProperty, 1); // Set the column for the text block
            _grid.Children.Add(GetTextBlock());

            Content = _grid;
        }
        _isSettingContent=false;
    }
    private TextBlock GetTextBlock()
    {
        if (_textBlock == null)
        {
            _textBlock = new TextBlock()
            {
                TextWrapping = Avalonia.Media.TextWrapping.Wrap,
            };
            // This copies the values already set, because the caption may be created after Text
            // and Foreground are assigned. Later changes arrive through OnPropertyChanged.
            _textBlock.SetValue(TextProperty, this.Text);
            // have to do this, otherwise from XAML header they do not come through correctly
            _textBlock.SetValue(Layoutable.MarginProperty, new Thickness(5, 0, 0, 0));
            _textBlock.SetValue(Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty, Foreground);
            // Creating the caption first, e.g. from a Text or Foreground change, also builds the
            // grid. When SetContent is already running, the guard makes this call return at once.
            SetContent();
        }
        return _textBlock;
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == TextProperty)
        {
            // keep the local settings in sync with the TextProperty in the base class
            GetTextBlock().Text = (string)change.NewValue;
        }
        if (change.Property == Avalonia.Controls.Primitives.TemplatedControl.ForegroundProperty)
        {
            // keep the local settings in sync with the ForegroundProperty
            GetTextBlock().Foreground = (IBrush)change.NewValue;
        }
    }
}
