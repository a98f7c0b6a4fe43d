namespace DrateTo.TeacherStudio.Models;

/// <summary>
/// A series of appointments; without courseFK it is a plain appointment (holiday, blocker, ...).
/// </summary>
public class AppointmentRule : Model
{
    public int? courseFK { get; set; }
    public string title { get; set; }
    public string description { get; set; }
    public DateTime firstDay { get; set; }
    public DateTime lastDay { get; set; }
    public TimeSpan startTime { get; set; }
    public TimeSpan endTime { get; set; }

    /// <summary>
    /// The int value of AppointmentRuleRepetitionEnum.
    /// </summary>
    public int frequency { get; set; }
    public bool isAllDay { get; set; }
    public bool isDouble { get; set; }
    public bool cancelsLessons { get; set; }
    public string room { get; set; }
}
