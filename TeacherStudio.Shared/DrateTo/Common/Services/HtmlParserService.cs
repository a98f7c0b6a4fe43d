using System.Text.RegularExpressions;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.Common.Services;

public class HtmlParserService : IHtmlParserService
{
    /// <summary>
    /// Matches name=value with the value in double quotes, single quotes or bare up to whitespace
    /// or '&gt;'. Group 2, 3 or 4 holds it. A name without '=' is not matched.
    /// </summary>
    static readonly Regex Attribute = new(@"([\w:-]+)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+))");

    public List<Dictionary<string, string>> GetAllTags(string tagName, string html)
    {
        var tags = new List<Dictionary<string, string>>();
        // \b keeps "a" from matching "<abbr". Closing tags never match, and the tag text ends at
        // the first '>'.
        foreach (Match tag in Regex.Matches(html, "<" + Regex.Escape(tagName) + @"\b([^>]*)>", RegexOptions.IgnoreCase))
        {
            // Names ignore case and TryAdd keeps the first of duplicates: <img SRC="a.png"
            // src='b.png'> gives src = a.png.
            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match attribute in Attribute.Matches(tag.Groups[1].Value))
            {
                // Exactly one of the three value groups succeeds for a match; the bare form is the
                // fallback.
                var value = attribute.Groups[2].Success ? attribute.Groups[2] : attribute.Groups[3].Success ? attribute.Groups[3] : attribute.Groups[4];
                attributes.TryAdd(attribute.Groups[1].Value, value.Value);
            }
            tags.Add(attributes);
        }
        return tags;
    }
}
