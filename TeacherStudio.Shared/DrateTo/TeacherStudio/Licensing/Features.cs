namespace DrateTo.TeacherStudio.Licensing;

public static class Features
{
    /// <summary>
    /// Values equal their constant names, so renaming a constant changes the flag key.
    /// </summary>
    public const string StudentsPlusFeature = nameof(StudentsPlusFeature);
    public const string CoursesPlusFeature = nameof(CoursesPlusFeature);
    public const string LessonsPlusFeature = nameof(LessonsPlusFeature);
}
