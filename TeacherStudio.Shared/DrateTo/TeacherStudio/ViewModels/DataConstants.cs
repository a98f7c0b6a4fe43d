namespace DrateTo.TeacherStudio.ViewModels;

public static class DataConstants
{
    /// <summary>
    /// When the shipped holiday lists last changed; a database holding older holidays takes them
    /// again.
    /// </summary>
    public static DateTime HolidayUpdateTime { get; } = new(2025, 1, 1);
}
