using Avalonia.Controls;

namespace TeacherStudio.Controls;

/// <summary>
/// A view that changes with its width: below 700 it is Portrait, below 1100 Landscape, from 1100 on
/// Widescreen (the width the navigation service asks of the wide student page). Each change of
/// layout calls the matching SizeChangedTo… once.
/// </summary>
public class ResponsiveUserControl : UserControl
{
    private WindowSize? _windowSize;

    protected override void OnSizeChanged(SizeChangedEventArgs e)
    {
        base.OnSizeChanged(e);
        var width = e.NewSize.Width;
        var windowSize = width < 700 ? WindowSize.Portrait : width < 1100 ? WindowSize.Landscape : WindowSize.Widescreen;
        if (windowSize == _windowSize)
        {
            return;
        }

        _windowSize = windowSize;
        switch (windowSize)
        {
            case WindowSize.Portrait:
                SizeChangedToPortrait();
                break;
            case WindowSize.Landscape:
                SizeChangedToLandscape();
                break;
            case WindowSize.Widescreen:
                SizeChangedToWidescreen();
                break;
        }
    }

    protected virtual void SizeChangedToPortrait() { }

    protected virtual void SizeChangedToLandscape() { }

    protected virtual void SizeChangedToWidescreen() { }

    /// <summary>
    /// A new view of the type unless the current content already is one.
    /// </summary>
    protected bool TrySwitchToView(Type viewType, object currentContent, out object view)
    {
        view = null;
        if (currentContent?.GetType() == viewType)
        {
            return false;
        }

        view = Activator.CreateInstance(viewType);
        return true;
    }
}
