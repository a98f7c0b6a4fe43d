// Stands in for Foundation (macOS): objects that carry a .NET value, URLs as strings, and the main
// bundle's Info.plist as a built-in map of the keys the code reads.
using ObjCRuntime;

namespace Foundation;

public class NSObject : IDisposable
{
    static long _lastHandle;
    readonly object? _value;

    public NSObject()
    {
    }

    protected NSObject(object value)
    {
        _value = value;
    }

    /// <summary>
    /// There are no native objects here: each object gets a number of its own, never zero.
    /// </summary>
    public NativeHandle Handle { get; } = (IntPtr)Interlocked.Increment(ref _lastHandle);

    public static NSObject FromObject(object obj) => new(obj);

    /// <summary>
    /// Key-value coding sets a native property; these objects have none, so the value is dropped.
    /// </summary>
    public void SetValueForKey(NSObject value, NSString key)
    {
    }

    /// <summary>
    /// Nothing native to release.
    /// </summary>
    public void Dispose()
    {
    }

    public override string ToString() => _value?.ToString() ?? base.ToString()!;
}

public class NSString(string value) : NSObject(value)
{
    /// <summary>
    /// The string handles here come from Native/Frameworks.c, which gives UTF-8 text.
    /// </summary>
    public static string FromHandle(IntPtr handle) => System.Runtime.InteropServices.Marshal.PtrToStringUTF8(handle)!;
}

public class NSUrl(string urlString) : NSObject(urlString)
{
    public static implicit operator NSUrl(Uri uri) => new(uri.AbsoluteUri);

    /// <summary>
    /// The URL up to and with the slash before its last component ("file:///a/b.html" gives "file:///a/").
    /// </summary>
    public NSUrl RemoveLastPathComponent() => new(urlString[..(urlString.TrimEnd('/').LastIndexOf('/') + 1)]);
}

public class NSDictionary(Dictionary<string, NSObject> items) : NSObject
{
    /// <summary>
    /// Null for a missing key.
    /// </summary>
    public NSObject? this[string key] => items.GetValueOrDefault(key);
}

public class NSBundle : NSObject
{
    public static NSBundle MainBundle { get; } = new();

    /// <summary>
    /// The app's Info.plist keys the code reads.
    /// </summary>
    public NSDictionary InfoDictionary { get; } = new(new()
    {
        ["CFBundleDisplayName"] = new NSString("TeacherStudio"),
        ["CFBundleShortVersionString"] = new NSString("1.0"),
        ["CFBundleVersion"] = new NSString("1.0"),
    });

    public NSObject? ObjectForInfoDictionary(string key) => InfoDictionary[key];
}

public class NSError : NSObject
{
}

public class NSFileManager : NSObject
{
    /// <summary>
    /// There is no iCloud backup here to exclude a file from: nothing to do, no error.
    /// </summary>
    public static NSError? SetSkipBackupAttribute(string filename, bool skipBackup) => null;
}
