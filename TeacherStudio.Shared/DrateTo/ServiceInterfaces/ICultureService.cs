namespace DrateTo.ServiceInterfaces;

public interface ICultureService
{
    /// <summary>
    /// Sets the language of the UI and of the localized resources, e.g. "de".
    /// </summary>
    void SetLanguage(string twoLetterLanguageIsoString);

    /// <summary>
    /// The two-letter region of the current culture, e.g. "DE".
    /// </summary>
    string GetRegion();

    bool IsGerman();
}
