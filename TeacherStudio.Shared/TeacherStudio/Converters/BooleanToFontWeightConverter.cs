using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace TeacherStudio.Converters;

/// <summary>
/// True to bold, false to normal.
/// </summary>
public class BooleanToFontWeightConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is true ? FontWeight.Bold : FontWeight.Normal;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
