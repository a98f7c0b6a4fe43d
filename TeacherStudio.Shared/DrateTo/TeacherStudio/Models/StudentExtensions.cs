using System.Globalization;

namespace DrateTo.TeacherStudio.Models;

public static class StudentExtensions
{
    public static string FullName(this Student student) => $"{student.firstName} {student.lastName}".Trim();

    /// <summary>
    /// First letters of first and last name, for example "JS" for Jutta Schmidt.
    /// </summary>
    public static string Initials(this Student student)
    {
        static string Initial(string name) => string.IsNullOrWhiteSpace(name) ? string.Empty : name.Trim()[..1];
        return (Initial(student.firstName) + Initial(student.lastName)).ToUpper();
    }

    // Stored as "yyyy-MM-dd"; CSV imports keep what the file had, e.g. "12.04.1990" or "3.6.92".
    private static readonly string[] _birthdayFormats = ["yyyy-MM-dd", "d.M.yyyy", "d.M.yy"];

    /// <summary>
    /// The birthday, or null when none is stored or it cannot be read as a date.
    /// </summary>
    public static DateTime? GetBirthday(this Student student)
    {
        var text = student.birthday?.Trim();
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        if (DateTime.TryParseExact(text, _birthdayFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var birthday)
            || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out birthday))
        {
            return birthday.Date;
        }
        return null;
    }
}
