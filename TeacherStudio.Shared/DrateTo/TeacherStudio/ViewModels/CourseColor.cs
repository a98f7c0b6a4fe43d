namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// The colours offered for courses, each as its AARRGGBB value.
    /// </summary>
    public enum CourseColor : uint
    {
        Light_Green = 0xFF8BC34A,
        Dark_Green = 0xFF388E3C,
        Brown = 0xFF795548,
        Purple = 0xFF9C27B0,
        Light_Blue = 0xFF03A9F4,
        Orange = 0xFFFF9800,
    }
}
