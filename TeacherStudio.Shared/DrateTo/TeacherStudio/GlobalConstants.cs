namespace DrateTo.TeacherStudio;

public static class GlobalConstants
{
    /// <summary>
    /// Lets only one file or photo picker be open at a time.
    /// </summary>
    public static readonly SemaphoreSlim FileOpenPickerMutex = new(1, 1);
}
