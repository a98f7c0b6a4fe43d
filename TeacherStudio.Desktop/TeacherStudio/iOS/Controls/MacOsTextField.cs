using System;
using AppKit;
using Avalonia.Platform;
using TeacherStudio.Avalonia.macOS.Controls;
using TeacherStudio.Controls;

namespace TeacherStudio.iOS.Controls;

/// <summary>
/// The text box as an AppKit text field; a password char makes it a secure text field, which
/// shows bullets whatever the char.
/// </summary>
public class MacOsTextField : INativeTextBox
{
    private NSTextField? _textField;
    /// <summary>
    /// _text and _watermark keep what was set before CreateControl and are copied into the field
    /// when it is built.
    /// </summary>
    private string _text;
    private string _watermark;

    public EventHandler<string> TextChanged { get; set; }
    public EventHandler GotFocus { get; set; }
    public EventHandler LostFocus { get; set; }
    public string PasswordChar { get; set; }

    public string Text
    {
        // While the field exists its StringValue wins. After Destroy, the last value set through
        // Text is returned, not what the user typed.
        get => _textField?.StringValue ?? _text;
        set
        {
            _text = value;
            if (_textField != null)
                _textField.StringValue = value ?? string.Empty;
        }
    }

    public string Watermark
    {
        get => _watermark;
        set
        {
            _watermark = value;
            if (_textField != null)
                _textField.PlaceholderString = value ?? string.Empty;
        }
    }

    public IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault)
    {
        // PasswordChar must be set before this call; changing it later does not swap the field
        // type.
        _textField = string.IsNullOrEmpty(PasswordChar) ? new NSTextField() : new NSSecureTextField();
        _textField.StringValue = _text ?? string.Empty;
        _textField.PlaceholderString = _watermark ?? string.Empty;
        // Raised on every edit with the field's current text; _text is not updated, so it keeps
        // only values set through Text.
        _textField.Changed += (_, _) => TextChanged?.Invoke(this, _textField.StringValue);
        _textField.EditingBegan += (_, _) => GotFocus?.Invoke(this, EventArgs.Empty);
        _textField.EditingEnded += (_, _) => LostFocus?.Invoke(this, EventArgs.Empty);
        return new MacOSViewHandle(_textField);
    }

    public void Destroy()
    {
        // Only drops the reference; Text and Watermark then fall back to the stored values and
        // Unfocus does nothing.
        _textField = null;
    }

    public void Unfocus()
    {
        _textField?.AbortEditing();
    }
}
