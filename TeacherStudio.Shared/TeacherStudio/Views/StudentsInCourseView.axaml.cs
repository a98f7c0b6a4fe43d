using Avalonia.Controls;
using Avalonia.Interactivity;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class StudentsInCourseView : UserControl
{
    public StudentsInCourseView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Reads the course anew (the course view model keeps its student list once built).
    /// </summary>
    public Task ReloadDataContext(bool reload)
    {
        // Builds a fresh course view model from the course id. With reload false, or another
        // DataContext, nothing changes.
        if (reload && DataContext is CourseViewModel course)
        {
            DataContext = IoC.GetService<IRequestScopeFactory>().CreateCourse(course.Course.id);
        }
        return Task.CompletedTask;
    }

    private void Edit_Click(object? sender, RoutedEventArgs e)
    {
        if (StudentsList.SelectedItem is StudentViewModel student)
        {
            // The student id goes to the edit page as a string. Without a selection, nothing
            // happens.
            IoC.GetService<INavigationService>().Navigate(ViewConstants.EditStudent, student.Student.id.ToString());
        }
    }

    private void Show_Click(object? sender, RoutedEventArgs e)
    {
        if (StudentsList.SelectedItem is StudentViewModel student && DataContext is CourseViewModel course)
        {
            IoC.GetService<INavigationService>().NavigateToStudent(course.Course, student.Student);
        }
    }
}
