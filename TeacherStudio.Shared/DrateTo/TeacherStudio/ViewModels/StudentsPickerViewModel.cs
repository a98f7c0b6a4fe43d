using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Picks existing students for a course: single students by name, or all students of another
/// course. The callers import the pick after the dialog closed with the primary button.
/// </summary>
public class StudentsPickerViewModel : ObservableObject
{
    private readonly IDataService _dataService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private List<StudentViewModel>? _students;
    private List<CourseViewModel>? _courses;
    private CourseViewModel? _selectedCourse;
    private string? _importMode;
    private RelayCommand? _saveCommand;

    public StudentsPickerViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory)
    {
        _dataService = dataService;
        _requestScopeFactory = requestScopeFactory;
        SelectedStudents.CollectionChanged += (s, e) => SaveCommand.NotifyCanExecuteChanged();
    }

    public List<StudentViewModel> Students =>
        _students ??= _dataService.GetStudents("").Select(student => _requestScopeFactory.CreateStudent(student)).ToList();

    public ObservableCollection<StudentViewModel> SelectedStudents { get; } = new();

    public List<CourseViewModel> Courses =>
        _courses ??= _dataService.GetCourses(false, false).Select(course => _requestScopeFactory.CreateCourse(course)).ToList();

    public CourseViewModel? SelectedCourse
    {
        get => _selectedCourse;
        set
        {
            if (SetProperty(ref _selectedCourse, value)) SaveCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// "Name" or "Course", set by the tab the user picks in; see ToStudentImportMode.
    /// </summary>
    public string? ImportMode
    {
        get => _importMode;
        set
        {
            if (SetProperty(ref _importMode, value)) SaveCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Enabled once the current mode has something to import.
    /// </summary>
    public RelayCommand SaveCommand => _saveCommand ??= new RelayCommand(() => { }, CanSave);

    private bool CanSave() => ImportMode.ToStudentImportMode() switch
    {
        StudentImportMode.Name => SelectedStudents.Count > 0,
        StudentImportMode.Course => SelectedCourse != null,
        _ => false
    };
}

public static class StudentImportModeExtensions
{
    /// <summary>
    /// Unknown for a mode that is not set or not known.
    /// </summary>
    public static StudentImportMode ToStudentImportMode(this string? importMode) =>
        Enum.TryParse<StudentImportMode>(importMode, out var mode) ? mode : StudentImportMode.Unknown;
}
