using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog for switching to another term of the course; the current term is chosen at the start.
/// </summary>
public class ChooseTermViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private Course _course;
    private CourseTermViewModel? _selectedTerm;
    private RelayCommand? _confirmCommand;

    public ChooseTermViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory)
    {
        _dataService = dataService;
        _requestScopeFactory = requestScopeFactory;
    }

    public void Init(Course course)
    {
        _course = course;
        // Each term stands for a course of its own, told apart by id.
        Terms = _dataService.GetTerms(course).Select(term => _requestScopeFactory.CreateCourseTerm(term)).ToList();
        // The entry for this course is the current term; SelectedTerm stays null if none matches.
        _selectedTerm = Terms.FirstOrDefault(term => term.Course.id == course.id);
    }

    public List<CourseTermViewModel> Terms { get; private set; } = new();

    public CourseTermViewModel? SelectedTerm
    {
        get => _selectedTerm;
        set => SetProperty(ref _selectedTerm, value);
    }

    public RelayCommand ConfirmCommand => _confirmCommand ??= new RelayCommand(ConfirmCommandExecute);

    private void ConfirmCommandExecute()
    {
        // Choosing nothing or the current term again sends no message.
        if (SelectedTerm != null && SelectedTerm.Course.id != _course.id)
        {
            Messenger.Send(new SelectCourseTermMessage(_course, SelectedTerm.Course));
        }
    }
}
