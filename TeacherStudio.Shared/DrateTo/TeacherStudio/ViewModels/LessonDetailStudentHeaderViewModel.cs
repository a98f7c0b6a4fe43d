using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered for the lessons master-detail; no caller uses members yet.
/// </summary>
public class LessonDetailStudentHeaderViewModel : ObservableObject
{
}
