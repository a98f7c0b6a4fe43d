namespace DrateTo.TeacherStudio.Localization
{
    public static partial class Resources
    {
        /// <summary>
        /// These read typed properties of R, which the compiler checks. The GetString ones below
        /// are looked up by name only at runtime.
        /// </summary>
        public static string Licensing => R.Licensing;
        public static string PlusLicenseForCustomer => R.PlusLicenseForCustomer;
        public static string LicenseFileNotFound => R.LicenseFileNotFound;
        public static string LicenseFileEmpty => R.LicenseFileEmpty;
        public static string LicenseFileCorrupt => R.LicenseFileCorrupt;
        public static string LicenseFileTampered => R.LicenseFileTampered;
        public static string LicenseFileWrongMachineId => R.LicenseFileWrongMachineId;
        public static string LicenseExpired => R.LicenseExpired;
        public static string LicenseInactive => R.LicenseInactive;
        public static string OptimizePicturesResult => R.GetString(nameof(OptimizePicturesResult));
        public static string OptimizePicturesNotNecessaryResult => R.GetString(nameof(OptimizePicturesNotNecessaryResult));
        public static string OptimizePicturesError => R.GetString(nameof(OptimizePicturesError));
        public static string OptimizePicturesErrorMessage => R.GetString(nameof(OptimizePicturesErrorMessage));
    }
}
