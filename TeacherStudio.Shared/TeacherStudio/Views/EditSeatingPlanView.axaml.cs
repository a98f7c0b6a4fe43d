using Avalonia.Controls;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// The seating plan of a course; the parameter is the course id.
/// </summary>
public partial class EditSeatingPlanView : UserControl, IPage
{
    public EditSeatingPlanView()
    {
        InitializeComponent();
    }

    public Task Init(object parameter)
    {
        var seatingPlan = IoC.GetService<EditSeatingPlanViewModel>();
        seatingPlan.Init(System.Convert.ToInt32(parameter));
        DataContext = seatingPlan;
        return Task.CompletedTask;
    }

    // Only a student chosen in the list is handed on: the list loses its selection when the student is seated.
    private void UnseatedStudents_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (UnseatedStudentsList.SelectedItem is StudentViewModel student)
            ((EditSeatingPlanViewModel)DataContext!).SelectedStudent = student;
    }
}
