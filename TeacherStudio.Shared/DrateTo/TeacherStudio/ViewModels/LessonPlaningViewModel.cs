using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered for lesson planning; no caller uses members yet.
/// </summary>
public class LessonPlaningViewModel : ObservableObject
{
}
