namespace DrateTo.TeacherStudio.Localization
{
    public static partial class Resources
    {
        /// <summary>
        /// Looked up by the property's own name, so renaming the property also needs the resource
        /// key renamed.
        /// </summary>
        public static string WizardNext => R.GetString(nameof(WizardNext));
    }
}
