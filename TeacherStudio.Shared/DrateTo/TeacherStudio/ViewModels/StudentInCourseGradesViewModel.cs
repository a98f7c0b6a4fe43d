using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The course's grading tree with one student's grade at each node.
/// </summary>
public class StudentInCourseGradesViewModel : GradingTreeViewModel
{
    private readonly IDataService _dataService;

    public StudentInCourseGradesViewModel(IDataService dataService, ITeacherStudioSettingsService settingsService, IContentDialogService contentDialogService,
        IRequestScopeFactory requestScopeFactory, ICommandService commandService)
        : base(dataService, settingsService, contentDialogService, requestScopeFactory, commandService)
    {
        _dataService = dataService;
    }

    public void Init(Course course, Student student)
    {
        // _student is set before the base Init runs, so that Init already sees it.
        _student = student;
        // The second argument is true when the course has no final score criterion.
        Init(course, _dataService.GetFinalScoreCriteria(course) == null);
    }
}
