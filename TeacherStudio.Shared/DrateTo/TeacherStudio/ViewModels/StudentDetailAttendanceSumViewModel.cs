using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One attendance sum in the student detail. Registered in IoC; no code or view uses it yet, so it has no members.
/// </summary>
public class StudentDetailAttendanceSumViewModel : ObservableObject
{
}
