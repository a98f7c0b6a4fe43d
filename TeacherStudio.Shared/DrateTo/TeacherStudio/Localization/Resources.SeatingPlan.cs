namespace DrateTo.TeacherStudio.Localization
{
    public static partial class Resources
    {
        /// <summary>
        /// Looked up by name at runtime; each warning has a title and a text key that are renamed
        /// together.
        /// </summary>
        public static string EmptySeatingPlanWarningText => R.GetString(nameof(EmptySeatingPlanWarningText));
        public static string EmptySeatingPlanWarningTitle => R.GetString(nameof(EmptySeatingPlanWarningTitle));
        public static string IncompleteSeatingPlanWarningText => R.GetString(nameof(IncompleteSeatingPlanWarningText));
        public static string IncompleteSeatingPlanWarningTitle => R.GetString(nameof(IncompleteSeatingPlanWarningTitle));
    }
}
