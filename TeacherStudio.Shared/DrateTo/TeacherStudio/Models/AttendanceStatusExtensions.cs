using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.Models;

public static class AttendanceStatusExtensions
{
    /// <summary>
    /// Reads Attendance.attendancestatusFK, the member name; a row without one counts as present.
    /// </summary>
    public static AttendanceStatusEnum GetAttendanceStatus(this string attendanceStatus)
    {
        return Enum.TryParse(attendanceStatus, true, out AttendanceStatusEnum status) ? status : AttendanceStatusEnum.Present;
    }

    public static string GetDBId(this AttendanceStatusEnum status) => status.ToString();

    public static string GetTitle(this AttendanceStatusEnum status) => status switch
    {
        AttendanceStatusEnum.Present => ResourcesInstance.Instance.GetString("RemarksAttending"),
        AttendanceStatusEnum.Missing => ResourcesInstance.Instance.GetString("RemarksMissing"),
        AttendanceStatusEnum.Excused => Resources.RemarksExcused,
        AttendanceStatusEnum.Late => Resources.RemarksLate,
        AttendanceStatusEnum.ExcusedLate => Resources.RemarksExcusedLate,
        _ => string.Empty,
    };

    /// <summary>
    /// File name of the status image in Assets.
    /// </summary>
    public static string GetImage(this AttendanceStatusEnum status) => $"attendance_{status.ToString().ToLowerInvariant()}.png";

    /// <summary>
    /// Name of the status image among the Android drawables.
    /// </summary>
    public static string GetAndroidImage(this AttendanceStatusEnum status) => $"attendance_{status.ToString().ToLowerInvariant()}";

    /// <summary>
    /// Glyph of the icon font: a person for absence, a clock for lateness, a check mark for
    /// presence.
    /// </summary>
    public static string GetIcon(this AttendanceStatusEnum status) => status switch
    {
        AttendanceStatusEnum.Missing or AttendanceStatusEnum.Excused => "\uE77B",
        AttendanceStatusEnum.Late or AttendanceStatusEnum.ExcusedLate or AttendanceStatusEnum.Skip => "\uE823",
        _ => "\uE73E",
    };

    /// <summary>
    /// The mark drawn on the icon, as in the attendance views: "E" excused, "?" not excused.
    /// </summary>
    public static string GetModifierIcon(this AttendanceStatusEnum status) => status switch
    {
        AttendanceStatusEnum.Missing or AttendanceStatusEnum.Late => "?",
        AttendanceStatusEnum.Excused or AttendanceStatusEnum.ExcusedLate => "E",
        _ => string.Empty,
    };

    /// <summary>
    /// The short mark of the status in the Excel attendance report; empty when present.
    /// </summary>
    public static string GetReportAcronym(this AttendanceStatusEnum status) => status switch
    {
        AttendanceStatusEnum.Missing => Resources.ReportAttendanceAcronymMissing,
        AttendanceStatusEnum.Excused => Resources.ReportAttendanceAcronymExcused,
        AttendanceStatusEnum.Late => Resources.ReportAttendanceAcronymLate,
        AttendanceStatusEnum.ExcusedLate => Resources.ReportAttendanceAcronymLateExcused,
        _ => string.Empty,
    };
}
