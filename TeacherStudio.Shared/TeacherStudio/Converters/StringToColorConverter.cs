using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace TeacherStudio.Converters;

/// <summary>
/// A color string such as "#FF3366" to a brush; an empty or unknown string leaves the property unset.
/// </summary>
public class StringToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is string s && Color.TryParse(s, out var color) ? new SolidColorBrush(color) : global::Avalonia.AvaloniaProperty.UnsetValue;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
