using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The todo list of a lesson's preparations; call Init before use.
/// </summary>
public class TodoListViewModel : BaseChecklistViewModel
{
    private Checklist _todoList;
    private Course _course;

    public void Init(Checklist todoList, Course course)
    {
        _todoList = todoList;
        _course = course;
    }
}
