using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One grade in the student detail. Registered in IoC; no code or view uses it yet, so it has no members.
/// </summary>
public class StudentDetailGradeViewModel : ObservableObject
{
}
