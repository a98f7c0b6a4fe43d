using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog for a new student. Without a given course the course is chosen in the dialog.
/// </summary>
public class AddStudentToCourseViewModel : ContentDialogViewModelBase
{
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private Course? _course;
    private CourseSelectionViewModel? _courseSelection;
    private string _firstName;
    private string _lastName;

    public AddStudentToCourseViewModel(IDataService dataService, ICommandService commandService, IRequestScopeFactory requestScopeFactory)
    {
        _dataService = dataService;
        _commandService = commandService;
        _requestScopeFactory = requestScopeFactory;
    }

    public void Init(Course? course)
    {
        _course = course;
    }

    public override string Title => Resources.AddStudentHeader;

    public override string PrimaryButtonText => Resources.Add;

    /// <summary>
    /// True when no course was given, so the dialog shows CourseSelection.
    /// </summary>
    public bool ShowCourseSelection => _course == null;

    public CourseSelectionViewModel CourseSelection
    {
        get
        {
            if (_courseSelection == null)
            {
                _courseSelection = _requestScopeFactory.CreateCourseSelection(_dataService.GetCourses(false, false).OrderBy(course => course.title).ToList());
                _courseSelection.PropertyChanged += (s, e) => RaisePrimaryButtonCanExecuteChanged();
            }
            return _courseSelection;
        }
    }

    private Course? Course => _course ?? CourseSelection.SelectedCourse?.Course;

    public string FirstName
    {
        get => _firstName;
        set
        {
            if (SetProperty(ref _firstName, value)) RaisePrimaryButtonCanExecuteChanged();
        }
    }

    public string LastName
    {
        get => _lastName;
        set
        {
            if (SetProperty(ref _lastName, value)) RaisePrimaryButtonCanExecuteChanged();
        }
    }

    /// <summary>
    /// The added student; null until SaveChanges has run.
    /// </summary>
    public Student? NewStudent { get; private set; }

    protected override bool CanPrimaryButtonExecute() =>
        !string.IsNullOrEmpty(FirstName) && !string.IsNullOrEmpty(LastName) && Course != null;

    /// <summary>
    /// The caller saves with SaveChanges once the dialog closed with the primary button.
    /// </summary>
    protected override void PrimaryButtonCommandExecute()
    {
    }

    public async Task SaveChanges()
    {
        var course = Course!;
        NewStudent = await _commandService.AddNewStudentToCourse(FirstName, LastName, course);
        Messenger.Send(new StudentChangedMessage(NewStudent, course, StudentChange.Added));
    }
}
