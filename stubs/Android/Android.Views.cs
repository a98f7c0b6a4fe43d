// Stands in for Android.Views, Android.Views.InputMethods, Android.Widget, Android.Text and
// Android.Webkit (Mono.Android): the text field (its text and selection kept in memory), the web
// view (it keeps what it was given and shows nothing), the keyboard and mime types. No one types
// into a native field here, so the key and focus events never fire.
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = App.Application.Context;
        }

        public Context Context { get; }
        /// <summary>
        /// Always null here, unlike a view Android has attached to a window.
        /// </summary>
        public OS.IBinder? WindowToken => null;

#pragma warning disable CS0067
        public event EventHandler<FocusChangeEventArgs>? FocusChange;
#pragma warning restore CS0067

        public virtual bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        public interface IOnKeyListener
        {
            bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public bool HasFocus { get; }
        }
    }

    public enum Keycode
    {
        DpadLeft = 21,
        DpadRight = 22,
        Enter = 66,
        ForwardDel = 112,
        MoveHome = 122,
        MoveEnd = 123,
    }

    public class KeyEvent
    {
        public Keycode KeyCode { get; }
        public bool IsShiftPressed { get; }
    }

    [Flags]
    public enum GravityFlags
    {
        Top = 0x30,
        Start = 0x800003,
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(OS.IBinder? windowToken, HideSoftInputFlags flags) => true;
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        TextVariationPassword = 0x80,
        TextFlagMultiLine = 0x20000,
    }

    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Text.Method
{
    public class TextKeyListener : Java.Lang.Object
    {
        public TextKeyListener(Capitalize cap, bool autotext)
        {
        }

        protected TextKeyListener(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public enum Capitalize
        {
            None = 0,
        }
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        string _text = "";

        public TextView(Context context) : base(context)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int SelectionStart { get; protected set; }
        public int SelectionEnd { get; protected set; }
        public bool HasSelection => SelectionStart != SelectionEnd;
        public string? Hint { get; set; }
        public Text.InputTypes InputType { get; set; }
        public Views.GravityFlags Gravity { get; set; }

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                SelectionStart = SelectionEnd = Math.Min(SelectionEnd, _text.Length);
                TextChanged?.Invoke(this, new Text.TextChangedEventArgs());
            }
        }

        public event EventHandler<Text.TextChangedEventArgs>? TextChanged;

        public int Length() => _text.Length;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, Util.IAttributeSet? attrs) : base(context)
        {
        }

        public EditText(Context context, Util.IAttributeSet? attrs, int defStyleAttr) : base(context)
        {
        }

        public EditText(Context context, Util.IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context)
        {
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetSelection(int index) => SetSelection(index, index);

        /// <summary>
        /// No range check here; Android throws IndexOutOfBoundsException when start or stop lies
        /// outside the text.
        /// </summary>
        public void SetSelection(int start, int stop)
        {
            SelectionStart = start;
            SelectionEnd = stop;
        }
    }
}

namespace Android.Webkit
{
    public class WebView : Views.View
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new();

        public string? Data { get; private set; }

        public void LoadDataWithBaseURL(string? baseUrl, string data, string? mimeType, string? encoding, string? historyUrl) => Data = data;

        public void LoadUrl(string url) => Data = url;
    }

    public class WebSettings
    {
        public bool AllowFileAccess { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool JavaScriptEnabled { get; set; }
    }

    public class MimeTypeMap
    {
        static readonly Dictionary<string, string> types = new()
        {
            ["csv"] = "text/csv", ["html"] = "text/html", ["pdf"] = "application/pdf", ["txt"] = "text/plain",
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ["png"] = "image/png", ["jpg"] = "image/jpeg",
        };

        public static MimeTypeMap Singleton { get; } = new();

        public static string GetFileExtensionFromUrl(string url) => System.IO.Path.GetExtension(url).TrimStart('.').ToLowerInvariant();

        /// <summary>
        /// Only the seven types above are known; Android's table has many more, so any other
        /// extension gives null here.
        /// </summary>
        public string? GetMimeTypeFromExtension(string extension) => types.GetValueOrDefault(extension);
    }
}
