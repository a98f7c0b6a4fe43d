namespace DrateTo.TeacherStudio.Localization
{
    public static partial class Resources
    {
        /// <summary>
        /// GetString entries are looked up by name at runtime; the R properties are checked by the
        /// compiler.
        /// </summary>
        public static string ContactPresetMother => R.GetString(nameof(ContactPresetMother));
        public static string ContactPresetFather => R.GetString(nameof(ContactPresetFather));
        public static string ContactPresetParents => R.GetString(nameof(ContactPresetParents));
        public static string ContactPresetFurther => R.GetString(nameof(ContactPresetFurther));
        public static string Percent => R.Percent;
        public static string AddCourseError => R.AddCourseError;
        public static string AddCourseErrorDescription => R.AddCourseErrorDescription;
        public static string EditName => R.GetString(nameof(EditName));
    }
}
