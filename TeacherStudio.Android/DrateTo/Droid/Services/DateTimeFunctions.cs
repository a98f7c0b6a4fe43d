using System;

namespace DrateTo.Droid.Services;

public static class DateTimeFunctions
{
    /// <summary>
    /// Unspecified kind, so local and UTC inputs are treated alike, with no offset applied.
    /// </summary>
    static readonly DateTime epoch = new DateTime(1970, 1, 1);

    /// <summary>
    /// Converts a Unix timestamp to a DateTime.
    /// </summary>
    /// <param name="timestamp">The unix timestamp.</param>
    /// <returns>The converted DateTime.</returns>
    public static DateTime DateTimeFromUnixTimestamp(int timestamp) => epoch.AddSeconds(timestamp);

    /// <summary>
    /// Converts a DateTime to a unix timestamp.
    /// </summary>
    /// <param name="date">The DateTime to convert.</param>
    /// <returns>The converted unix timestamp.</returns>
    public static int DateTimeToUnixTimestamp(DateTime date) => (int)date.Subtract(epoch).TotalSeconds;

    /// <summary>
    /// Extension form of DateTimeToUnixTimestamp; fractional seconds are truncated and dates beyond
    /// the int range overflow.
    /// </summary>
    public static int ToUnixTimestamp(this DateTime date) => DateTimeToUnixTimestamp(date);
}
