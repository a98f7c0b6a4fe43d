using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Avalonia.Android;
using Avalonia.Platform;
using Java.Interop;
using System;
using System.Threading.Tasks;

namespace TeacherStudio.Controls;

/// <summary>
/// EditText that handles Enter, forward delete, Home/End and left/right itself before the input
/// method sees them.
/// </summary>
public class CustomEditText : global::Android.Widget.EditText
{
    public bool IsMultiLine { get; set; }
    private bool _ignoreNextKeyEvent;

    public CustomEditText(Context context) : base(context)
    {
    }

    public CustomEditText(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs)
    {
    }

    public CustomEditText(Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
    }

    public CustomEditText(Context context, global::Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
    }

    protected CustomEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {

    }

    private bool SelectionFromLeft
    {
        get
        {
            return SelectionEnd > SelectionStart;
        }
    }

    private bool HasRealSelection
    {
        get
        {
            return SelectionStart != SelectionEnd;
        }
    }

    /// <summary>
    /// Android delivers both key down and key up here, and the code does not check the action. For
    /// Enter, ForwardDel and the left/right arrows, _ignoreNextKeyEvent acts on every second event,
    /// so each down/up pair acts once. A lone event shifts that pairing for the next key.
    /// </summary>
    public override bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e)
    {

        if (e.KeyCode == Keycode.Enter)
        {
            if (!IsMultiLine)
            {
                return base.OnKeyPreIme(keyCode, e);
            }

            if (_ignoreNextKeyEvent)
            {
                _ignoreNextKeyEvent = false;
                return true;
            }
            _ignoreNextKeyEvent = true;


            // Enter inserts a newline at the caret only. When text is selected, the key is
            // consumed without changing anything.
            if (!HasRealSelection)
            {
                var selectionStart = SelectionStart;
                Text = Text.Substring(0, SelectionStart) + "\n" + Text.Substring(SelectionStart, Length() - SelectionStart);
                SetSelection(selectionStart + 1);
            }

            return true;
        }
        else if (e.KeyCode == Keycode.ForwardDel)
        {
            if (_ignoreNextKeyEvent)
            {
                _ignoreNextKeyEvent = false;
                return true;
            }
            _ignoreNextKeyEvent = true;

            // Deletes the selection whichever way it was dragged, otherwise the character after
            // the caret. At the end of the text it does nothing.
            if (HasRealSelection)
            {
                var selectionStart = Math.Min(SelectionStart, SelectionEnd);
                var selectionEnd = Math.Max(SelectionStart, SelectionEnd);
                string newText = Text.Substring(0, selectionStart);
                if (selectionEnd < Text.Length)
                {
                    newText += Text.Substring(selectionEnd);
                }

                Text = newText;
                SetSelection(selectionStart);
            }
            else if (Length() > SelectionStart)
            {
                var selectionStart = SelectionStart;

                Text = Text.Remove(SelectionStart, 1);
                SetSelection(selectionStart);
            }

            return true;
        }
        else if (e.KeyCode == Keycode.MoveHome)
        {
            // Home and End are not toggled, and they are harmless twice because setting the same
            // caret again changes nothing.
            SetSelection(0);
            return true;
        }
        else if (e.KeyCode == Keycode.MoveEnd)
        {
            SetSelection(Math.Max(0, Length()));
            return true;
        }
        else if (keyCode == Keycode.DpadLeft)
        {
            if (_ignoreNextKeyEvent)
            {
                _ignoreNextKeyEvent = false;
                return true;
            }
            _ignoreNextKeyEvent = true;

            // Shift moves only the selection end by one, clamped at 0, while the start stays
            // anchored.
            if (e.IsShiftPressed)
            {
                if (HasSelection)
                {
                    // Selection from left
                    if (SelectionFromLeft)
                    {
                        SetSelection(SelectionStart, SelectionEnd - 1);
                    }
                    // Selection from right
                    else
                    {
                        SetSelection(SelectionStart, Math.Max(0, SelectionEnd - 1));
                    }
                }
                else
                {
                    SetSelection(SelectionStart, Math.Max(0, SelectionStart - 1));
                }
            }
            else 
            {
                // Without Shift, an existing selection collapses to its left edge instead of
                // moving the caret.
                if (HasRealSelection)
                {
                    SetSelection(Math.Min(SelectionStart, SelectionEnd));
                }
                else
                {
                    SetSelection(Math.Max(SelectionStart - 1, 0));
                }
            }
            
            return true;
        }
        else if (keyCode == Keycode.DpadRight)
        {
            if (_ignoreNextKeyEvent)
            {
                _ignoreNextKeyEvent = false;
                return true;
            }
            _ignoreNextKeyEvent = true;

            if (e.IsShiftPressed)
            {
                if (HasRealSelection)
                {
                    // Selection from left
                    if (SelectionFromLeft)
                    {
                        // Clamped to Length() so the selection end never passes the text.
                        SetSelection(SelectionStart, Math.Min(SelectionEnd + 1, Length()));
                    }
                    // Selection from right
                    else
                    {
                        SetSelection(SelectionStart, SelectionEnd + 1);
                    }
                }
                else {
                    SetSelection(SelectionStart, Math.Min(SelectionEnd + 1, Length()));
                }
            }
            else
            {
                // Without Shift, an existing selection collapses to its right edge.
                if (HasRealSelection)
                {
                    SetSelection(Math.Max(SelectionStart, SelectionEnd));
                }
                else
                {
                    SetSelection(Math.Min(SelectionEnd + 1, Length()));
                }
            }
            return true;
        }
        else
        {
            return base.OnKeyPreIme(keyCode, e);
        }
    }
}

public class CustomTextOnKeyListener : global::Android.Text.Method.TextKeyListener, global::Android.Views.View.IOnKeyListener
{
    public CustomTextOnKeyListener(global::Android.Text.Method.TextKeyListener.Capitalize cap, bool autotext) : base(cap, autotext)
    {
    }

    protected CustomTextOnKeyListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Consumes every key it is given.
    /// </summary>
    public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
    {
        return true;
    }
}


/// <summary>
/// Avalonia native text box backed by CustomEditText. Properties set before CreateControl are only
/// stored and are applied once the view exists.
/// </summary>
public class DroidEditText : INativeTextBox
{
    protected CustomEditText _editText;
    private bool _stopUpdates = false;
    private string _text;
    private string _watermark;
    protected string _passwordChar;

    private Context _parentContext;
    /// <summary>
    /// Static and shared by all boxes, so focus moving between two boxes can keep the keyboard
    /// open.
    /// </summary>
    private static bool _anyEditTextIsFocused;

    private IBinder _windowToken;


    public string Text
    {
        get => _text;
        set
        {
            if (_text != value)
            {
                _text = value;
                SetText();
            }
        }
    }

    public string Watermark
    {
        get => _watermark;
        set
        {
            if (_watermark != value)
            {
                _watermark = value;
                SetWatermark();
            }
        }
    }

    private void SetText()
    {
        // Suppresses TextChanged for programmatic text, although _text is still refreshed from the
        // view.
        _stopUpdates = true;
        try
        {
            if (_editText != null)
            {
                _editText.Text = _text;
            }
        }
        finally
        {
            _stopUpdates = false;
        }
    }

    private void SetWatermark()
    {
        if (_editText != null)
        {
            _editText.Hint = _watermark;
        }
    }

    public string PasswordChar
    {
        get => _passwordChar;
        set
        {
            if (_passwordChar != value)
            {
                _passwordChar = value;
                SetPasswordChar();
            }
        }
    }

    protected virtual void SetPasswordChar()
    {
        if (_editText != null)
        {
            _editText.InputType = string.IsNullOrEmpty(_passwordChar) ? InputTypes.ClassText : InputTypes.ClassText | InputTypes.TextVariationPassword;
        }
    }

    public EventHandler<string> TextChanged { get; set; }

    public EventHandler GotFocus { get; set; }
    public EventHandler LostFocus { get; set; }

    public void Destroy()
    {
        CloseSoftKeyboard(true);

    }

    public void Unfocus()
    {

    }

    public IPlatformHandle CreateControl(IPlatformHandle parent, Func<IPlatformHandle> createDefault)
    {
        _parentContext = (parent as AndroidViewControlHandle)?.View.Context ?? global::Android.App.Application.Context;

        _editText = new CustomEditText(_parentContext);
        // Must be set before any key reaches the view, since Enter handling depends on it.
        _editText.IsMultiLine = this is DroidEditTextMultiline;

        // SetAlignment runs after _editText is created, because the multiline override uses it
        // without a null check.
        SetAlignment();
        SetText();
        SetWatermark();

        SetPasswordChar();

        _editText.TextChanged += EditTextOnEditTextChanged;
        _editText.FocusChange += _editText_FocusChange;

        return new AndroidViewControlHandle(_editText);
    }

    protected virtual void SetAlignment()
    {

    }

    private async void _editText_FocusChange(object sender, global::Android.Views.View.FocusChangeEventArgs e)
    {
        if (e.HasFocus)
        {
            _windowToken = _editText?.WindowToken;
            _anyEditTextIsFocused = true;
            GotFocus?.Invoke(this, e);
        }
        else
        {
            _anyEditTextIsFocused = false;
            await CloseSoftKeyboard(false);
            LostFocus?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Unless forced, waits 50 ms so that a box gaining focus can set the shared flag first; the
    /// keyboard is then hidden only if no box took focus. A forced call hides it regardless.
    /// </summary>
    private async Task CloseSoftKeyboard(bool force)
    {
        if (!force)
        {
            await Task.Delay(50);
        }

        if ((_anyEditTextIsFocused == false || force == true) && _windowToken != null)
        {
            InputMethodManager inputMethodManager = _parentContext.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputMethodManager != null)
            {
                inputMethodManager.HideSoftInputFromWindow(_windowToken, 0);
            }        
        }
    }

    void EditTextOnEditTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
    {
        // Kept in sync even while notifications are suppressed.
        _text = _editText.Text;

        if (!_stopUpdates)
        {
            TextChanged?.Invoke(sender, _text);
        }
    }
}

public class DroidEditTextMultiline : DroidEditText
{
    protected override void SetPasswordChar()
    {
        if (!string.IsNullOrEmpty(PasswordChar))
        {
            // Any non-empty PasswordChar throws, including when it is set after the control
            // exists.
            throw new NotSupportedException($"No Passwordchar-Support on Multiline-TextBox");
        }

        if (_editText != null)
        {
            _editText.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
        }
    }

    protected override void SetAlignment()
    {
        _editText.Gravity = GravityFlags.Start | GravityFlags.Top;
    }
}
