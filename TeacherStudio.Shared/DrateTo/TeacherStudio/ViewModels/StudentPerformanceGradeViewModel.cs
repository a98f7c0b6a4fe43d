using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered in IoC; no code or view uses its members yet.
/// </summary>
public class StudentPerformanceGradeViewModel : ObservableObject
{
}
