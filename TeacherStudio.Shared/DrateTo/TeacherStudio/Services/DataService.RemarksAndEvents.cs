using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using Newtonsoft.Json;

namespace DrateTo.TeacherStudio.Services;

public partial class DataService : IDataService
{
    /// <summary>
    /// Lists each remark status used by this attendance's remarks once, in the order of
    /// _remarkStatuus rather than the order the remarks were made.
    /// </summary>
    public List<RemarkStatus> GetRemarkStatuses(Attendance attendance)
    {
        // DistinctBy is lazy, so this query is re-run for every status checked below.
        var attendanceRemarks = GetAttendanceRemarks(attendance)
            .DistinctBy(attendanceRemark => attendanceRemark.remarkStatusFK);
        return _remarkStatuus
            .Where(remarkStatus => attendanceRemarks.Any(attendanceRemark => attendanceRemark.remarkStatusFK == remarkStatus.id))
            .ToList();
    }

    public List<RemarkStatus> GetRemarkStatuses(Student student, CourseMembership courseMembership)
    {
        // Only attendances of this course membership count; the student argument is not used in
        // the filter.
        var attendances = GetAttendances(courseMembership, false);
        var attendanceRemarks = _attendanceRemarks
            .Where(attendanceRemark => attendances.Any(attendance => attendance.id == attendanceRemark.attendanceFK))
            .DistinctBy(attendanceRemark => attendanceRemark.remarkStatusFK);
        return _remarkStatuus
            .Where(remarkStatus_ => attendanceRemarks.Any(attendanceRemark => attendanceRemark.remarkStatusFK == (remarkStatus_ as Model).id))
            .ToList();
    }
    
    /// <summary>
    /// Returns the result of ApplyEvents when events are applied now, otherwise null with the event
    /// left queued.
    /// </summary>
    public async Task<object> AddEvent(DrateTo.TeacherStudio.Models.Event @event)
    {
        _events.Add(@event);
        
        if (_applyEvents)
        {
            return await ApplyEvents();
        }

        return null;
    }
    
    private bool IsEvent<T>(Event @event, out T content)
    {
        // Matches on the full type name, so the stored type must match T exactly.
        if (@event.type == typeof(T).FullName)
        {
            content = JsonConvert.DeserializeObject<T>(@event.content);
            return true;
        }
        
        content = default;
        return false;
    }
}
