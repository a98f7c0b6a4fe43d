namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IHtmlParserService
{
    /// <summary>
    /// Every tag of that name in the HTML, each as its attributes by name with their values as
    /// written.
    /// </summary>
    List<Dictionary<string, string>> GetAllTags(string tagName, string html);
}
