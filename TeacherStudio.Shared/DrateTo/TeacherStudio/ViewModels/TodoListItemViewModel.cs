using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Registered for a todo list's entries; no caller uses members yet.
/// </summary>
public class TodoListItemViewModel : ObservableObject
{
}
