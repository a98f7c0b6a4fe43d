using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The todo list of a lesson's preparations; call Init before use.
/// </summary>
public class TodoListViewModel : BaseChecklistViewModel
{
    private readonly IDataService _dataService;

    private Checklist _todoList;

    public TodoListViewModel(IDataService dataService)
    {
        _dataService = dataService;
    }

    public void Init(Checklist todoList, Course course)
    {
        _todoList = todoList;
    }

    /// <summary>
    /// The entries, one a line.
    /// </summary>
    public string Todos => _dataService.GetTodos(_todoList);
}
