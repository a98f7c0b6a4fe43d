namespace DrateTo.TeacherStudio.ViewModels;

public class LanguageViewModel
{
    /// <summary>
    /// Stores the code exactly as given; no format check is made.
    /// </summary>
    public LanguageViewModel(string twoLetterLanguageIsoString)
    {
        TwoLetterLanguageIsoString = twoLetterLanguageIsoString;
    }

    public string TwoLetterLanguageIsoString { get; }
}
