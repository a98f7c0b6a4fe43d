using System;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace TeacherStudio.Controls;

public class TimePickerEx : TimePicker
{
    public event EventHandler<EventArgs>? Opened;
    public event EventHandler<EventArgs>? Closed;

    /// <summary>
    /// Reusing the base TimePicker style key makes this subclass pick up the stock TimePicker theme
    /// and template; without it no template would match and PART_Popup would never be found.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TimePicker);

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        var popup = e.NameScope.Find<Popup>("PART_Popup");
        if (popup != null)
        {
            // Unsubscribing first keeps a reapplied template from attaching the handlers twice to
            // the same popup, which would raise Opened and Closed twice.
            popup.Opened -= PopupOnOpened;
            popup.Closed -= PopupOnClosed;

            popup.Opened += PopupOnOpened;
            popup.Closed += PopupOnClosed;
        }
    }

    private void PopupOnOpened(object? sender, EventArgs e)
    {
        // Raised with this picker as sender, not the popup.
        Opened?.Invoke(this, e);
    }

    private void PopupOnClosed(object? sender, EventArgs e)
    {
        Closed?.Invoke(this, e);
    }
}
