using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The running courses as tiles (LegacyCoursesView), hidden ones last and shown only while ShowHiddenCourses is on.
/// </summary>
public class CoursesViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly ITeacherStudioSettingsService _settingsService;
    private readonly IContentDialogService _contentDialogService;

    private List<CourseViewModel>? _courses;
    private RelayCommand? _addCourseCommand;

    public CoursesViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory, ITeacherStudioSettingsService settingsService, IContentDialogService contentDialogService)
    {
        _dataService = dataService;
        _requestScopeFactory = requestScopeFactory;
        _settingsService = settingsService;
        _contentDialogService = contentDialogService;

        Messenger.Register<CoursesViewModel, CourseAddedMessage>(this, (r, m) => r.Reload());
        Messenger.Register<CoursesViewModel, CourseChangedMessage>(this, (r, m) => r.Reload());
        Messenger.Register<CoursesViewModel, ShowHideCourseMessage>(this, (r, m) => r.Reload());
        // A deletion arrives as a Course under a token, not as a message type of its own.
        Messenger.Register<CoursesViewModel, Course, string>(this, MessengerTokens.CourseDeleted, (r, m) => r.Reload());
    }

    /// <summary>
    /// Built on first read; Reload clears it so the next read queries again, ordered by
    /// CourseViewModelComparer.
    /// </summary>
    public List<CourseViewModel> Courses => _courses ??= _dataService.GetCourses(false, true).Select(_requestScopeFactory.CreateCourse).OrderBy(course => course, new CourseViewModelComparer()).ToList();

    public bool HasHiddenCourses => Courses.Any(course => course.IsHidden);

    /// <summary>
    /// The inverse of the stored HideCourses setting, as CourseSortingViewModel.ShowHiddenCourses.
    /// </summary>
    public bool ShowHiddenCourses
    {
        get => !_settingsService.HideCourses;
        set
        {
            // An unchanged value neither writes the setting nor notifies.
            if (value == !_settingsService.HideCourses)
                return;
            _settingsService.HideCourses = !value;
            OnPropertyChanged();
            // Each tile updates its own visibility; the list is not rebuilt.
            foreach (var course in Courses)
                course.UpdateVisibility();
        }
    }

    public RelayCommand AddCourseCommand => _addCourseCommand ??= new RelayCommand(AddCourseCommandExecute);

    private async void AddCourseCommandExecute()
    {
        var addCourse = _requestScopeFactory.CreateAddCourse();
        // Save and cancel are the add dialog's own commands.
        await _contentDialogService.ShowAsync(addCourse, Resources.AddCourse, template: "AddCourseTemplate", primaryButtonText: Resources.Add, primaryButtonCommand: addCourse.SaveCommand,
            secondaryButtonText: Resources.Cancel, secondaryButtonCommand: addCourse.CancelSaveCommand);
    }

    private void Reload()
    {
        _courses = null;
        OnPropertyChanged(nameof(Courses));
        // HasHiddenCourses derives from Courses, so it is raised too.
        OnPropertyChanged(nameof(HasHiddenCourses));
    }
}
