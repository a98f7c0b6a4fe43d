namespace DrateTo.TeacherStudio.Models;

public class Contact : Model
{
    public int studentFK { get; set; }
    public string contactName { get; set; }
    /// <summary>
    /// Holds the phone number or mail address, depending on contactType.
    /// </summary>
    public string contactContent { get; set; }

    /// <summary>
    /// "phone" or "mail".
    /// </summary>
    public string contactType { get; set; }
}
