using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog for a course's title, id and colour; Course is the saved course after saving.
/// </summary>
public class EditCourseViewModel : ObservableRecipient
{
    private readonly ICommandService _commandService;
    /// <summary>
    /// Replaced by the course that EditCourse returns, which is what Course exposes after saving.
    /// </summary>
    private Course _course;
    private string _title;
    private string _id;
    private string _color;
    private RelayCommand? _saveCommand;

    public EditCourseViewModel(ICommandService commandService)
    {
        _commandService = commandService;
    }

    public void Init(Course course)
    {
        _course = course;
        _title = course.title;
        _id = course.courseId;
        _color = course.courseColor;
    }

    public Course Course => _course;

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public string Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }

    /// <summary>
    /// Every CourseColor value, built once when the view model is created.
    /// </summary>
    public List<CourseColor> CourseColors { get; } = Enum.GetValues<CourseColor>().ToList();

    /// <summary>
    /// The course colour as "#aarrggbb".
    /// </summary>
    public string Color
    {
        get => _color;
        set => SetProperty(ref _color, value);
    }

    /// <summary>
    /// Saves and reports the changed course.
    /// </summary>
    public RelayCommand SaveCommand => _saveCommand ??= new RelayCommand(SaveCommandExecute);

    private async void SaveCommandExecute()
    {
        await ExecuteSaveCommand();
        // Sent only after the save has finished, so it carries the course returned by EditCourse,
        // not the one given to Init.
        Messenger.Send(new CourseChangedMessage(_course));
    }

    public async Task ExecuteSaveCommand()
    {
        // _course.id identifies the course; Id is the editable courseId and is sent as a new
        // value.
        _course = await _commandService.EditCourse(_course.id, Title, Id, Color);
    }
}
