using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student's cell in a lesson table. Registered in IoC; no code or view uses it yet, so it has no members.
/// </summary>
public class StudentCellViewModel : ObservableObject
{
}
