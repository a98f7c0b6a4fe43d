using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// The student page (ViewConstants.Student/StudentInCourse); the navigation parameter is "studentId" or
/// "courseId___studentId[___view]".
/// </summary>
public partial class StudentView : UserControl, IPage
{
    public StudentView()
    {
        InitializeComponent();
    }

    public async Task Init(object parameter)
    {
        var ids = parameter.ToString()!.Split("___");
        var dataService = IoC.GetService<IDataService>();
        var requestScopeFactory = IoC.GetService<IRequestScopeFactory>();
        if (ids.Length == 1)
        {
            DataContext = requestScopeFactory.CreateStudent(dataService.GetStudent(int.Parse(ids[0])));
            AttendanceSums.IsVisible = LessonsTab.IsVisible = false;
            return;
        }

        var course = dataService.GetCourse(int.Parse(ids[0]));
        var student = dataService.GetStudent(int.Parse(ids[1]));
        DataContext = requestScopeFactory.CreateStudentInCourse(student, course);
        await Reinit();
    }

    /// <summary>
    /// Attendance may have changed while the page was covered.
    /// </summary>
    public async Task Reinit()
    {
        if (DataContext is not StudentInCourseViewModel studentInCourse)
        {
            return;
        }

        var attendancesDataService = IoC.GetService<IAttendancesDataService>();
        // The sums are cached per course and student until invalidated (as the students list does on load).
        attendancesDataService.Invalidate();
        var sums = new StudentDetailAttendanceSumsViewModel();
        sums.Init(attendancesDataService.GetStudentAttendanceSumAggregate(studentInCourse.Course, new StudentCourseAggregate { Student = studentInCourse.Student }));
        AttendanceSums.DataContext = sums;
        await studentInCourse.LoadAttendances();
    }
}
