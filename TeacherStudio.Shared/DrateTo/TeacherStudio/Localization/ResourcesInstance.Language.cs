using System.Collections.Generic;
using System.Globalization;

namespace DrateTo.TeacherStudio.Localization
{
    public partial class ResourcesInstance
    {
        /// <summary>
        /// The one instance read by Resources, LocalizedStrings and the view models.
        /// </summary>
        public static ResourcesInstance Instance { get; } = new ResourcesInstance();

        // Holds the bare two-letter code, since every property compares it with "de".
        private string _language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        private Dictionary<string, string> _resourcesDictionary_de;
        private Dictionary<string, string> _resourcesDictionary_en;

        /// <summary>
        /// The two-letter code of the language the texts are served in.
        /// </summary>
        public string Language => _language;

        /// <summary>
        /// Switches every text to the given language. A regional tag such as "de-DE" is cut to
        /// its two-letter code; null or empty falls back to the current UI culture.
        /// </summary>
        public void SetLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            }

            _language = language.Split('-', '_')[0].ToLowerInvariant();
        }

        /// <summary>
        /// Builds the English table on first access, like ResourcesDictionary_de.
        /// </summary>
        public Dictionary<string, string> ResourcesDictionary_en
        {
            get
            {
                if (_resourcesDictionary_en == null)
                {
                    _resourcesDictionary_en = GetResourceDictionary_en();
                }
                return _resourcesDictionary_en;
            }
        }

        /// <summary>
        /// Returns the text for the key from the German table when the language is "de" and from
        /// the English one otherwise. An unknown key is returned as it is.
        /// </summary>
        public string GetString(string key)
        {
            var dictionary = _language == "de" ? ResourcesDictionary_de : ResourcesDictionary_en;
            return key != null && dictionary.TryGetValue(key, out var text) ? text : key;
        }

        // Read by CourseItemViewModel through its Resources property.
        public string DeleteCourseMessage => GetString(nameof(DeleteCourseMessage));
        public string Edit => GetString(nameof(Edit));
        public string Delete => GetString(nameof(Delete));
    }
}
