namespace DrateTo.Common
{
    /// <summary>
    /// Joins the parts of addresses and paths, e.g. "Sync".Prepend("/") is "/Sync".
    /// </summary>
    public static class PathStringExtensions
    {
        public static string Prepend(this string text, string prefix) => prefix + text;

        public static string Append(this string text, string suffix) => text + suffix;
    }
}
