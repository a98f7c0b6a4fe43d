using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered for the checklists' time range; no caller uses members yet.
/// </summary>
public class TimeFilterViewModel : ObservableObject
{
}
