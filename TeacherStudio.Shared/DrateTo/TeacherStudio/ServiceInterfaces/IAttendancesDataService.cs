using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ServiceInterfaces;

public interface IAttendancesDataService
{
    void Invalidate();
    StudentAttendanceSumAggregate GetStudentAttendanceSumAggregate(Course course, StudentCourseAggregate studentCourse);
    List<StudentLessonAggregate> GetStudentLessonAggregates(Course course, Appointment appointment);
    List<RemarkStatus> GetVisibleRemarkStatuus();
    string GetRemarkStatusIcon(RemarkStatus remarkStatus);
}
