// Stands in for Android.Content.PM, Android.Database, Android.Net, Android.OS, Android.Provider,
// Android.Runtime, Android.Util and Android.Graphics (Mono.Android): the package's name, label and version, the
// cursor a content query returns, content addresses, the device (build, storage folders, its id)
// and the log. The device's shared storage is the home folder.
namespace Android.Content.PM
{
    public class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new();
    }

    public class PackageInfo
    {
        public string VersionName => "1.0";
    }

    public class ApplicationInfo
    {
        public string LoadLabel(PackageManager pm) => "TeacherStudio";
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public enum LaunchMode
    {
        SingleTask = 2,
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Navigation = 0x40,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string? GetString(int columnIndex);
        void Close();
    }

    /// <summary>
    /// One row.
    /// </summary>
    class Cursor(Dictionary<string, string> row) : ICursor
    {
        readonly List<string> _columns = row.Keys.ToList();

        public bool MoveToFirst() => true;
        public int GetColumnIndex(string columnName) => _columns.IndexOf(columnName);
        public int GetColumnIndexOrThrow(string columnName) => GetColumnIndex(columnName) is var i and >= 0 ? i : throw new ArgumentException(columnName);
        public string? GetString(int columnIndex) => row[_columns[columnIndex]];
        public void Close() { }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        /// <summary>
        /// System.Uri throws on a relative string, where Android's Parse accepts any text.
        /// </summary>
        public static Uri Parse(string uriString) => new SystemUri(new System.Uri(uriString));

        public abstract string? Authority { get; }
        public abstract string? Scheme { get; }
        public abstract string? LastPathSegment { get; }
        public abstract string? Path { get; }

        class SystemUri(System.Uri uri) : Uri
        {
            public override string? Authority => uri.Authority;
            public override string? Scheme => uri.Scheme;
            /// <summary>
            /// Unlike Android, the segment keeps its percent escapes and any trailing slash, as
            /// System.Uri.Segments gives them.
            /// </summary>
            public override string? LastPathSegment => uri.Segments.LastOrDefault();
            public override string? Path => System.Uri.UnescapeDataString(uri.AbsolutePath);
            public override string ToString() => uri.OriginalString;
        }
    }
}

namespace Android.OS
{
    public static class Build
    {
        public static string Device => "linux";

        public static class VERSION
        {
            /// <summary>
            /// Fixed at 34 whatever the machine, where Android reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }

    public enum BuildVersionCodes
    {
        S = 31,
        UpsideDownCake = 34,
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
        public static string DirectoryDownloads => "Download";
    }

    public sealed class Bundle
    {
    }

    public interface IBinder
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// The android id: the first 16 digits of this machine's id.
            /// </summary>
            public static string? GetString(Content.ContentResolver resolver, string name) =>
                name == AndroidId && File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim()[..16] : null;
        }
    }

    public static class OpenableColumns
    {
        public const string DisplayName = "_display_name";
    }

    public static class DocumentsContract
    {
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            Console.WriteLine($"I/{tag}: {msg}");
            return 0;
        }
    }

    public interface IAttributeSet
    {
    }
}

namespace Android.Graphics
{
    // 006 imports the namespace only.
    static class Namespace
    {
    }
}
