using System.Globalization;
using Avalonia.Data.Converters;

namespace TeacherStudio.Converters;

/// <summary>
/// Binds a DateTime to the DateTimeOffset of the date and time pickers, and back.
/// </summary>
public class DateTimeToDateTimeOffsetConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is DateTime dateTime ? new DateTimeOffset(dateTime) : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is DateTimeOffset offset ? offset.DateTime : null;
    }
}
