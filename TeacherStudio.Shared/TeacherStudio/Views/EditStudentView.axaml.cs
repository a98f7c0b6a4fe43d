using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// Edits one student; the navigation parameter is the student's id.
/// </summary>
public partial class EditStudentView : UserControl, IPage
{
    public EditStudentView()
    {
        InitializeComponent();
    }

    public Task Init(object parameter)
    {
        var editStudent = IoC.GetService<EditStudentViewModel>();
        editStudent.Init(IoC.GetService<IDataService>().GetStudent(int.Parse((string)parameter)));
        DataContext = editStudent;
        return Task.CompletedTask;
    }
}
