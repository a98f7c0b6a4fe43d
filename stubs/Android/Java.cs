// Stands in for Java.Lang, Java.Util, Java.IO and Java.Interop (Mono.Android's Java bindings): the
// base object, the default locale (the process's culture) and a file's path.
namespace Java.Lang
{
    public class Object
    {
        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }
    }
}

namespace Java.Util
{
    public class Locale : Lang.Object
    {
        readonly string _name;

        Locale(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Written as Java writes it, e.g. "pt_BR".
        /// </summary>
        public static Locale Default => new(System.Globalization.CultureInfo.CurrentCulture.Name.Replace("-", "_"));

        public override string ToString() => _name;
    }
}

namespace Java.IO
{
    public class File : Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Interop
{
    // 006 imports the namespace only.
    static class Namespace
    {
    }
}
