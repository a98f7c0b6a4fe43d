using Avalonia.Markup.Xaml;
using Avalonia.Metadata;
using DrateTo.TeacherStudio.Localization;

[assembly: XmlnsDefinition("https://github.com/avaloniaui", "TeacherStudio.Extensions")]

namespace TeacherStudio.Extensions;

/// <summary>
/// {Translate Key}: the localized text of that resource key in the current language.
/// </summary>
public class TranslateExtension : MarkupExtension
{
    public TranslateExtension(string key)
    {
        Key = key;
    }

    public string Key { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return ResourcesInstance.Instance.GetString(Key);
    }
}
