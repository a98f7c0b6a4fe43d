using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// "Grade now": a new grade below a category, for the lesson or, without one, for today.
/// </summary>
public class AddGradeDialogViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;

    private Course _course;
    private Appointment _appointment;
    private string _title;
    private GradingCriteria _selectedGradingCategory;
    private RelayCommand _saveCommand;
    private RelayCommand _cancelSaveCommand;

    public AddGradeDialogViewModel(IDataService dataService, ICommandService commandService)
    {
        _dataService = dataService;
        _commandService = commandService;
    }

    public void Init(Course course, Appointment appointment)
    {
        _course = course;
        _appointment = appointment;
        GradingCategories = _dataService.GetGradingCriterias(course).Where(gradingCriteria => gradingCriteria.isCategory && gradingCriteria.gradingcriteriaFK != null
            && !_dataService.GetGradingCriterias(gradingCriteria).Any(child => child.isCategory)).ToList();
        _selectedGradingCategory = GradingCategories.FirstOrDefault();
    }

    /// <summary>
    /// Set where the dialog is opened on the lesson itself, so no batch grading is started.
    /// </summary>
    public bool PreventNavigation { get; set; }

    /// <summary>
    /// The categories that take grades: below the final score and without sub-categories.
    /// </summary>
    public List<GradingCriteria> GradingCategories { get; private set; }

    public GradingCriteria SelectedGradingCategory
    {
        get => _selectedGradingCategory;
        set => SetProperty(ref _selectedGradingCategory, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public RelayCommand SaveCommand => _saveCommand ??= new RelayCommand(SaveCommandExecute);

    private async void SaveCommandExecute()
    {
        if (_selectedGradingCategory == null)
        {
            return;
        }

        GradingCriteria gradingCriteria;
        if (_appointment != null)
        {
            // An empty student list grades the whole course; missing students are left out.
            gradingCriteria = _dataService.AddNewGrade(_selectedGradingCategory.id, _title, _appointment.id, new List<int>(), _course.id, false).GradingCriteria;
        }
        else
        {
            gradingCriteria = await _commandService.AddNewGradeAtDate(_selectedGradingCategory.id, _title, _course.id, DateTime.Today, -1, 0, 1);
        }

        Messenger.Send(new RecalculateGradesMessage());
        if (!PreventNavigation)
        {
            Messenger.Send(new StartBatchGradingMessage(_course, gradingCriteria));
        }
    }

    /// <summary>
    /// Nothing is stored before Save, so cancelling only closes the dialog.
    /// </summary>
    public RelayCommand CancelSaveCommand => _cancelSaveCommand ??= new RelayCommand(() => { });
}
