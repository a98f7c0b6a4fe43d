using System.Globalization;
using DrateTo.ServiceInterfaces;
using Java.Util;

namespace DrateTo.Droid.Services
{
    public class LocalizationService : ILocalizationService
    {
        /// <summary>
        /// If the Android locale has no matching .NET culture, German locales fall back to de-DE
        /// and all others to en-US.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Locale.Default;
            var netLanguage = androidLocale.ToString().Replace("_", "-"); // turns pt_BR into pt-BR
            CultureInfo ci = null;

            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch (System.Exception ex)
            {
                if (netLanguage.StartsWith("de"))
                    return new CultureInfo("de-DE");

                return new CultureInfo("en-US");
            }          
            return ci;
        }
    }
}
