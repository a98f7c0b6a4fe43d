using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A student read for import. Registered in IoC; no code or view uses it yet, so it has no members.
/// </summary>
public class StudentToImportViewModel : ObservableObject
{
}
