using System.Globalization;
using Avalonia.Data.Converters;
using DrateTo.ServiceInterfaces;

namespace TeacherStudio.Converters;

/// <summary>
/// The name of an Excel version with the extension of its files; the names are the same in every language.
/// </summary>
public class ExcelVersionToLocalizedStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is ExcelVersion.Excel2003 ? "Excel 97-2003 (.xls)" : "Excel 2007 (.xlsx)";

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
