using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// View model for one row of the course list; Init must run before any property is read, since
/// every title, id and colour getter reads the course it sets.
/// </summary>
public class CourseItemViewModel : ItemViewModel
{
    #region Services

    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly IDataService _dataService;
    private readonly IContentDialogService _contentDialogService;
    private readonly ICommandService _commandService;

    #endregion

    #region private properties

    private Course _course;
    private bool _deleteAllStudents;
    private int _studentCount;

    #endregion

    #region .ctor: init services

    public CourseItemViewModel(IDataService dataService, IContentDialogService contentDialogService,
        IRequestScopeFactory requestScopeFactory, ICommandService commandService)
    {
        _dataService = dataService;
        _contentDialogService = contentDialogService;
        _requestScopeFactory = requestScopeFactory;
        _commandService = commandService;
    }

    public void Init(Course course)
    {
        _course = course;
        // The student count is cached here and only refreshed by Update, so a membership change
        // elsewhere is not shown until Update runs.
        _studentCount = _dataService.GetStudents(_course).Count;
    }

    #endregion

    public string DeleteMessage => string.Format(Resources.DeleteCourseMessage, DisplayTitle);

    /// <summary>
    /// A new collection is built on every read, so the hide entry's text matches IsHidden at the
    /// moment the menu is read.
    /// </summary>
    public ObservableCollection<MenuItemViewModel> MenuItems => new()
    {
        new MenuItemViewModel(Resources.Edit, EditCourseCommand),
        new MenuItemViewModel(ShowHideText, ShowHideCommand),
        new MenuItemSeparatorViewModel(),
        new MenuItemViewModel(Resources.Delete, ShowDeleteFlyoutCommand)
    };

    public Course Course => _course;

    public float Opacity => IsHidden ? 0.5f : 1f;

    public string DisplayTitle => _course.title;

    public string Title => _course.title;

    public string DisplayId => _course.courseId;

    public string CourseColor => _course.courseColor;

    public bool IsHidden => _course.isHidden;

    public string ShowHideText => IsHidden ? Localization.Resources.UnhideCourse : Localization.Resources.HideCourse;

    public string StudentsCountText => $"{Localization.Resources.Students}: {_studentCount}";

    public ResourcesInstance Resources => LocalizedStrings.LocalizedResourcesInstance;

    public bool DeleteAllStudents
    {
        get => _deleteAllStudents;
        set => SetProperty(ref _deleteAllStudents, value);
    }

    #region ShowHideCommand

    private RelayCommand _showHideCommand;

    public RelayCommand ShowHideCommand => _showHideCommand ?? (_showHideCommand = new RelayCommand(ShowHideCommandExecute));

    private async void ShowHideCommandExecute()
    {
        // This call is awaited, so the notifications and message below run after the
        // course field is replaced with the result of ShowCourse or HideCourse.
        await ToggleCourseIsHidden();
        OnPropertyChanged(nameof(IsHidden));
        OnPropertyChanged(nameof(Opacity));
        OnPropertyChanged(nameof(ShowHideText));
        Messenger.Send(new ShowHideCourseMessage(_course));
    }

    #endregion

    #region ShowDeleteFlyoutCommand

    private RelayCommand _showDeleteFlyoutCommand;

    public RelayCommand ShowDeleteFlyoutCommand => _showDeleteFlyoutCommand ?? (_showDeleteFlyoutCommand = new RelayCommand(ShowDeleteFlyoutCommandExecute));

    private async void ShowDeleteFlyoutCommandExecute()
    {
        // Delete is wired as the primary button, so it runs DeleteCommand, while the secondary
        // button only dismisses the dialog.
        await _contentDialogService.ShowAsync(this, Localization.Resources.DeleteCourseHeader, template: "DeleteCourseTemplate", primaryButtonText: Localization.Resources.Delete, primaryButtonCommand: DeleteCommand,
            secondaryButtonText: Localization.Resources.Cancel);
    }

    #endregion

    #region DeleteCommand

    private RelayCommand _deleteCommand;

    public RelayCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand(deleteCommandExecute));

    private void deleteCommandExecute()
    {
        // The DeleteAllStudents flag, bound to the delete template, decides whether the course's
        // students are deleted along with it.
        _commandService.DeleteCourse(_course.id, _deleteAllStudents);
        // Listeners subscribed to the "CourseDeleted" token get the removed course; the schedule
        // and the course list are then told to reload.
        Messenger.Send<Course, string>(_course, "CourseDeleted");
        Messenger.Send(new UpdateScheduleMessage());
        Messenger.Send(new ReloadCourseMasterDetailMessage());
    }

    #endregion

    #region EditCourseCommand

    private RelayCommand<object> _editCourseCommand;

    public RelayCommand<object> EditCourseCommand => _editCourseCommand ?? (_editCourseCommand = new RelayCommand<object>(EditCourseCommandExecute));

    private async Task ShowEditCourseDialog()
    {
        var editCourse = _requestScopeFactory.CreateCourseEdit(Course);
        var result = await _contentDialogService.ShowAsync(editCourse, Localization.Resources.EditCourse, "EditCourseTemplate", Localization.Resources.Save, null, false);

        // Changes are saved only when the dialog ends with the primary Save button; any other
        // result discards the edit scope.
        if (result == DialogResult.Primary)
        {
            await editCourse.ExecuteSaveCommand();
            Messenger.Send(new CourseChangedMessage(editCourse.Course));
        }
    }

    private async void EditCourseCommandExecute(object frameworkElement)
    {
        await ShowEditCourseDialog();
    }

    #endregion

    /// <summary>
    /// A null course is ignored; otherwise the raised values are read from the stored course, not
    /// from the argument.
    /// </summary>
    public void Update(Course course)
    {
        if (course != null)
        {
            OnPropertyChanged(nameof(DisplayTitle));
            OnPropertyChanged(nameof(DisplayId));
            OnPropertyChanged(nameof(CourseColor));

            _studentCount = _dataService.GetStudents(_course).Count;

            OnPropertyChanged(nameof(StudentsCountText));
        }
    }

    private async Task ToggleCourseIsHidden()
    {
        if (_course.isHidden)
            _course = await _commandService.ShowCourse(_course.id);
        else
            _course = await _commandService.HideCourse(_course.id);
    }
}
