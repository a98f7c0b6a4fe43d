using System.Globalization;
using Avalonia.Data.Converters;
using DrateTo.Common;
using DrateTo.TeacherStudio.Localization;

namespace TeacherStudio.Converters;

/// <summary>
/// An enum value to its text: the resource named by the ConverterParameter followed by the value's name, e.g.
/// "AppointmentDuration" + OneHour; the value's name where there is no such resource. A weekday is named in the
/// current culture.
/// </summary>
public class EnumToLocalizedStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is DayOfWeek day)
            return day.DayOfWeekToString();
        if (value is not Enum)
            return value;
        var key = $"{parameter}{value}";
        var text = ResourcesInstance.Instance.GetString(key);
        return text == key ? value.ToString() : text;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
