namespace TeacherStudio.Android
{
    /// <summary>
    /// Unknown comes first, so a default or unset value means the file type was not recognised.
    /// </summary>
    public enum ImportFileType
    {
        Unknown,
        Csv,
        Tssync,
        TeacherStudio
    }
}
