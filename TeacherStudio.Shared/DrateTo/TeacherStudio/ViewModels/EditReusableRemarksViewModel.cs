using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered in IoC and created by CourseViewModel; no code or view uses its members yet.
/// </summary>
public class EditReusableRemarksViewModel : ObservableObject
{
}
