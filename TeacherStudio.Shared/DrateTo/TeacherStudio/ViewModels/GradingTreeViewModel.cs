using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A course's grading tree from the final score down; with a student, each node's Grade is that
/// student's grade.
/// </summary>
public class GradingTreeViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IContentDialogService _contentDialogService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly ICommandService _commandService;

    private Course _course;
    protected Student _student;
    private List<GradingCategoryViewModel> _allGradingCategoriesFlat;

    public GradingTreeViewModel(IDataService dataService, ITeacherStudioSettingsService settingsService, IContentDialogService contentDialogService,
        IRequestScopeFactory requestScopeFactory, ICommandService commandService)
    {
        _dataService = dataService;
        _settingsService = settingsService;
        _contentDialogService = contentDialogService;
        _requestScopeFactory = requestScopeFactory;
        _commandService = commandService;
    }

    /// <summary>
    /// isEmpty is true when the course has no final score criteria yet, so there is no tree to read.
    /// </summary>
    public void Init(Course course, bool isEmpty)
    {
        _course = course;
        _allGradingCategoriesFlat = new List<GradingCategoryViewModel>();
        if (!isEmpty)
        {
            AddFlat(_dataService.GetFinalScoreCriteria(course), null);
        }
    }

    /// <summary>
    /// Depth first: every node directly followed by its children.
    /// </summary>
    public List<GradingCategoryViewModel> AllGradingCategoriesFlat => _allGradingCategoriesFlat;

    private void AddFlat(GradingCriteria gradingCriteria, GradingCategoryViewModel parent)
    {
        var category = new GradingCategoryViewModel(_dataService, _settingsService, _contentDialogService, _requestScopeFactory, _commandService);
        category.Init(gradingCriteria, _course, this, parent, null, _student);
        _allGradingCategoriesFlat.Add(category);
        foreach (var child in _dataService.GetGradingCriterias(gradingCriteria))
        {
            AddFlat(child, category);
        }
    }
}
