using System.Globalization;

namespace DrateTo.Common
{
    /// <summary>
    /// Dates as the app shows and steps through them; names come from the current culture.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static bool IsWeekEnd(this DateTime date) => date.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday;

        /// <summary>
        /// The week number under the current culture's rules.
        /// </summary>
        public static int WeekOfYear(DateTime date)
        {
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            return format.Calendar.GetWeekOfYear(date, format.CalendarWeekRule, format.FirstDayOfWeek);
        }

        public static int GetIso8601WeekOfYear(this DateTime date) => ISOWeek.GetWeekOfYear(date);

        /// <summary>
        /// The latest day on or before date that is a startOfWeek, at midnight.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime date, DayOfWeek startOfWeek)
        {
            return date.Date.AddDays(-((7 + (date.DayOfWeek - startOfWeek)) % 7));
        }

        public static DateTime StartOfMonth(this DateTime date) => new DateTime(date.Year, date.Month, 1);

        /// <summary>
        /// Day and month without the year, e.g. "12. März" / "March 12"; abbreviated gives "12. Mär".
        /// </summary>
        public static string ToDayString(this DateTime date, bool abbreviated)
        {
            var pattern = CultureInfo.CurrentCulture.DateTimeFormat.MonthDayPattern;
            return date.ToString(abbreviated ? pattern.Replace("MMMM", "MMM") : pattern);
        }

        public static string ToDayStringLong(this DateTime date) => date.ToDayString(false) + " " + date.Year;

        public static string DayOfWeekToString(this DateTime date, bool abbreviated) => date.DayOfWeek.DayOfWeekToString(abbreviated);

        public static string DayOfWeekToString(this DayOfWeek dayOfWeek, bool abbreviated = false)
        {
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            return abbreviated ? format.GetAbbreviatedDayName(dayOfWeek) : format.GetDayName(dayOfWeek);
        }
    }
}
