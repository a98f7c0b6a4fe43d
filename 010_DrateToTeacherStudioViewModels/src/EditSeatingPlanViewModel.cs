using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The seating plan editor of a course. Registered in IoC; no code or view uses it yet, so it has no members.
/// </summary>
public class EditSeatingPlanViewModel : ObservableObject
{
}
