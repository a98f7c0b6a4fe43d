using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One student's row in a lesson: the student with the attendance, its cell and the grade cells.
/// </summary>
public partial class LessonDetailStudentRowViewModel : ObservableObject
{
    public StudentLessonAggregate Lesson { get; set; }
    public AttendanceStatusCellViewModel Attendance { get; set; }
    public List<GradeCellViewModel> Grades { get; set; }

    public string DisplayName => Lesson.Student.FullName();
    public string AttendanceTitle => Attendance.AttendanceStatus.GetTitle();
    public bool HomeworkMissing => Lesson.Attendance?.homeworkMissing == true;
    public bool MaterialMissing => Lesson.Attendance?.materialsMissing == true;
}
