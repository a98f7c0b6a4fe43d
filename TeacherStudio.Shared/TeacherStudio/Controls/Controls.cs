using System;
using System.Threading.Tasks;
using Avalonia.Platform;

namespace TeacherStudio.Controls;

public interface INativeTextBox
{
    /// <summary>
    /// Builds the native control under the given parent handle; createDefault produces the stock
    /// handle when no native control is made.
    /// </summary>
    IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault);
    string Text { get; set; }
    string Watermark { get; set; }
    /// <summary>
    /// Events are settable delegate properties, so assigning replaces any earlier handler instead
    /// of adding one.
    /// </summary>
    EventHandler<string> TextChanged { get; set; }
    EventHandler GotFocus { get; set; }
    EventHandler LostFocus { get; set; }
    string PasswordChar { get; set; }
    void Destroy();
    void Unfocus();
}
public interface INativeWebView
{
    public IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault);
    public Task LoadHtmlString(string html);
    public Task Navigate(string url);
    public Task Deinit();
}

/// <summary>
/// Supported window layouts.
/// </summary>
public enum WindowSize
{
	Portrait,
	Landscape,
	Widescreen
}
