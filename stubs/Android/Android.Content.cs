// Stands in for Android.Content (Mono.Android): the context, its shared preferences (kept in a
// file, so they last across starts), intents and the content resolver. StartActivity is the
// launcher: an intent for an activity of this program goes to that activity, any other intent
// (view a web or mail address or a file, send a file) is kept in StartedIntents and written to the
// console, as no other app is installed here.
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;

namespace Android.Content;

public class Context : Java.Lang.Object
{
    public const string InputMethodService = "input_method";

    static readonly List<Intent> startedIntents = new();
    static readonly Dictionary<Type, Activity> activities = new();

    public PackageManager PackageManager { get; } = new();
    public string PackageName => "com.drateto.teacherstudio";
    public ApplicationInfo ApplicationInfo { get; } = new();
    public ContentResolver ContentResolver { get; } = new();

    /// <summary>
    /// The intents that went to other apps.
    /// </summary>
    public static IReadOnlyList<Intent> StartedIntents => startedIntents;

    public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

    /// <summary>
    /// Any other name gives null here, whereas Android has many more system services.
    /// </summary>
    public Java.Lang.Object? GetSystemService(string name) => name == InputMethodService ? new Views.InputMethods.InputMethodManager() : null;

    /// <summary>
    /// An activity of this program is created once and then given the intent (single task).
    /// </summary>
    public void StartActivity(Intent intent)
    {
        if (intent.ComponentType != null)
        {
            if (activities.TryGetValue(intent.ComponentType, out var running))
            {
                running.PerformNewIntent(intent);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType)!;
            activities[intent.ComponentType] = activity;
            activity.Intent = intent;
            activity.PerformCreate(null);
            return;
        }
        // This never throws ActivityNotFoundException, unlike Android when no app can handle the
        // intent.
        lock (startedIntents)
        {
            startedIntents.Add(intent);
        }
        Console.WriteLine($"StartActivity: {intent.Action} {intent.Data} {intent.Type} {string.Join(" ", intent.Extras.Select(e => $"{e.Key}={e.Value}"))}");
    }
}

public enum FileCreationMode
{
    Private = 0,
}

public interface ISharedPreferences
{
    string? GetString(string key, string? defValue);
    bool GetBoolean(string key, bool defValue);
    int GetInt(string key, int defValue);
    long GetLong(string key, long defValue);
    float GetFloat(string key, float defValue);
    bool Contains(string key);
    ISharedPreferencesEditor Edit();
}

public interface ISharedPreferencesEditor
{
    ISharedPreferencesEditor PutString(string key, string? value);
    ISharedPreferencesEditor PutBoolean(string key, bool value);
    ISharedPreferencesEditor PutInt(string key, int value);
    ISharedPreferencesEditor PutLong(string key, long value);
    ISharedPreferencesEditor PutFloat(string key, float value);
    bool Commit();
}

/// <summary>
/// The preferences file, as Android keeps it: shared_prefs/NAME.xml in the app's folder (here
/// below the local application data folder, $HOME/.local/share on Linux).
/// </summary>
class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
{
    readonly string _path;
    readonly Dictionary<string, string?> _values = new();

    public SharedPreferences(string name)
    {
        _path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "shared_prefs", name + ".xml");
        if (File.Exists(_path))
        {
            foreach (var element in XDocument.Load(_path).Root!.Elements())
            {
                _values[(string)element.Attribute("name")!] = element.Value;
            }
        }
    }

    string? Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

    public string? GetString(string key, string? defValue) => _values.TryGetValue(key, out var value) ? value : defValue;
    /// <summary>
    /// Every value is kept as a string, so reading it as another type parses the text. Android
    /// throws ClassCastException on a type mismatch.
    /// </summary>
    public bool GetBoolean(string key, bool defValue) => Get(key) is { } s ? bool.Parse(s) : defValue;
    public int GetInt(string key, int defValue) => Get(key) is { } s ? int.Parse(s) : defValue;
    public long GetLong(string key, long defValue) => Get(key) is { } s ? long.Parse(s) : defValue;
    public float GetFloat(string key, float defValue) => Get(key) is { } s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defValue;

    public bool Contains(string key) => _values.ContainsKey(key);

    /// <summary>
    /// The editor is the preferences themselves, so a Put is visible before Commit. Android's
    /// editor holds changes until commit or apply.
    /// </summary>
    public ISharedPreferencesEditor Edit() => this;

    ISharedPreferencesEditor Put(string key, string? value)
    {
        _values[key] = value;
        return this;
    }

    public ISharedPreferencesEditor PutString(string key, string? value) => Put(key, value);
    public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value.ToString());
    public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value.ToString());
    public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value.ToString());
    public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));

    public bool Commit()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        new XDocument(new XElement("map", _values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value)))).Save(_path);
        return true;
    }
}

public class Intent : Java.Lang.Object
{
    public const string ActionView = "android.intent.action.VIEW";
    public const string ActionSend = "android.intent.action.SEND";
    public const string ExtraStream = "android.intent.extra.STREAM";
    public const string ExtraTitle = "android.intent.extra.TITLE";

    public Intent(string action)
    {
        Action = action;
    }

    public Intent(string action, Net.Uri? uri)
    {
        Action = action;
        Data = uri;
    }

    public Intent(Context packageContext, Type type)
    {
        ComponentType = type;
    }

    public string? Action { get; }
    public Net.Uri? Data { get; private set; }
    public string? Type { get; private set; }
    public ActivityFlags Flags { get; private set; }
    public Type? ComponentType { get; }
    public Dictionary<string, string> Extras { get; } = new();

    public Intent SetDataAndType(Net.Uri? data, string? type)
    {
        Data = data;
        Type = type;
        return this;
    }

    public Intent SetType(string? type)
    {
        Type = type;
        return this;
    }

    public Intent PutExtra(string name, string value)
    {
        Extras[name] = value;
        return this;
    }

    public Intent AddFlags(ActivityFlags flags)
    {
        Flags |= flags;
        return this;
    }

    public Intent SetFlags(ActivityFlags flags)
    {
        Flags = flags;
        return this;
    }
}

[Flags]
public enum ActivityFlags
{
    ReorderToFront = 0x20000,
    NewTask = 0x10000000,
}

public class ActivityNotFoundException : Exception
{
}

/// <summary>
/// Resolves content and file addresses to the files they name: a content address
/// (content://AUTHORITY/PATH) names the file at /PATH.
/// </summary>
public class ContentResolver
{
    static string PathOf(Net.Uri uri) => uri.Path!;

    public Database.ICursor? Query(Net.Uri uri, string[]? projection, string? selection, string[]? selectionArgs, string? sortOrder)
    {
        var path = PathOf(uri);
        if (!File.Exists(path))
        {
            return null;
        }
        var row = new Dictionary<string, string>
        {
            [Provider.OpenableColumns.DisplayName] = System.IO.Path.GetFileName(path),
            ["_data"] = path,
        };
        return new Database.Cursor((projection ?? row.Keys.ToArray()).Where(row.ContainsKey).ToDictionary(c => c, c => row[c]));
    }

    public Stream? OpenInputStream(Net.Uri uri) => File.OpenRead(PathOf(uri));
}
