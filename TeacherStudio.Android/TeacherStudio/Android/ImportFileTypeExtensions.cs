using System;

using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Services;

namespace TeacherStudio.Android;

public static class ImportFileTypeExtensions
{
    /// <summary>
    /// Unknown types map to an empty extension.
    /// </summary>
    public static string GetExtension(this ImportFileType importFileType)
    {
        return importFileType switch
        {
            ImportFileType.Csv => ".csv",
            ImportFileType.Tssync => ".tssync",
            ImportFileType.TeacherStudio => ".teacherstudio",
            _ => string.Empty
        };
    }

    /// <summary>
    /// EndsWith here is case-sensitive, so "LIST.CSV" yields Unknown.
    /// </summary>
    public static ImportFileType GetImportFileTypeFromFilename(this string filename)
    {
        if (filename.EndsWith(".csv"))
        {
            return ImportFileType.Csv;
        }
        else if (filename.EndsWith(".tssync"))
        {
            return ImportFileType.Tssync;
        }
        else if (filename.EndsWith(".teacherstudio"))
        {
            return ImportFileType.TeacherStudio;
        }
        else
        {
            return ImportFileType.Unknown;
        }
    }
}
