namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A school holiday of one region, read from the holiday lists; lessons in it are cancelled when
/// cancelsLessons is set.
/// </summary>
public class Holiday : Model
{
    public string countryCode { get; set; }
    public string regionCode { get; set; }
    public string title { get; set; }
    public DateTime startsAt { get; set; }
    public DateTime endsAt { get; set; }
    public bool cancelsLessons { get; set; }

    /// <summary>
    /// The region the holiday belongs to, as the holiday lists name it.
    /// </summary>
    public string GetDisplayName() => regionCode;
}
