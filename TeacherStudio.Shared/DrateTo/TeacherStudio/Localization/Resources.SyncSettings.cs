namespace DrateTo.TeacherStudio.Localization
{
    public static partial class Resources
    {
        /// <summary>
        /// GetString looks up by name at runtime; the two account names read typed R properties.
        /// </summary>
        public static string IsSignedIn => R.GetString(nameof(IsSignedIn));
        public static string IsSignedOut => R.GetString(nameof(IsSignedOut));
        public static string MicrosoftAccount => R.MicrosoftAccount;
        public static string MicrosoftAccountShortDisplayName => R.MicrosoftAccountShortDisplayName;
    }
}
