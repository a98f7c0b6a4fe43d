using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The seating plan shown in a lesson. Registered in IoC; no code or view uses it yet, so it has no members.
/// </summary>
public class LessonDetailSeatingPlanViewModel : ObservableObject
{
}
