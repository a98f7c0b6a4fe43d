using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The sorting options of the students master detail; no view offers options yet.
/// </summary>
public class StudentSortingViewModel : ObservableObject
{
}
