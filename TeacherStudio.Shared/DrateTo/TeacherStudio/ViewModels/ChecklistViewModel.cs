using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A checklist with its entries.
/// </summary>
public class ChecklistViewModel : BaseChecklistViewModel
{
    private readonly IDataService _dataService;

    private Checklist _checklist;

    public ChecklistViewModel(IDataService dataService)
    {
        _dataService = dataService;
    }

    public void Init(Checklist checklist)
    {
        _checklist = checklist;
    }

    public string Title => _checklist.title;

    public DateTime? DueDate => _checklist.dueDate;

    /// <summary>
    /// The entries, one a line.
    /// </summary>
    public string Entries => _dataService.GetTodos(_checklist);
}
