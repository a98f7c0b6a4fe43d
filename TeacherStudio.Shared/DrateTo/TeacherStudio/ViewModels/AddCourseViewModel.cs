using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog for a new course: title, colour and grading system.
/// </summary>
public class AddCourseViewModel : ObservableRecipient
{
    private readonly ICommandService _commandService;
    private readonly IMessageBoxService _messageBoxService;
    private string _title;
    /// <summary>
    /// Defaults shown when the dialog opens.
    /// </summary>
    private CourseColor _selectedColor = CourseColor.Light_Green;
    private GradingSystemEnum _selectedGradingSystem = GradingSystemEnum.Germany1To6;
    private RelayCommand? _saveCommand;
    private RelayCommand? _cancelSaveCommand;

    public AddCourseViewModel(ICommandService commandService, IMessageBoxService messageBoxService)
    {
        _commandService = commandService;
        _messageBoxService = messageBoxService;
    }

    public string Title
    {
        get => _title;
        set
        {
            // SetProperty returns false for an unchanged value, so CanExecute is re-queried only
            // on a real change.
            if (SetProperty(ref _title, value)) SaveCommand.NotifyCanExecuteChanged();
        }
    }

    public List<CourseColor> CourseColors { get; } = Enum.GetValues<CourseColor>().ToList();

    public CourseColor SelectedColor
    {
        get => _selectedColor;
        set => SetProperty(ref _selectedColor, value);
    }

    /// <summary>
    /// Unknown is never offered, while CourseColors lists every value.
    /// </summary>
    public List<GradingSystemEnum> GradingSystems { get; } = Enum.GetValues<GradingSystemEnum>().Where(system => system != GradingSystemEnum.Unknown).ToList();

    public GradingSystemEnum SelectedGradingSystem
    {
        get => _selectedGradingSystem;
        set => SetProperty(ref _selectedGradingSystem, value);
    }

    /// <summary>
    /// Created once on first use. Save is enabled only while the title is not blank.
    /// </summary>
    public RelayCommand SaveCommand => _saveCommand ??= new RelayCommand(SaveCommandExecute, () => !string.IsNullOrWhiteSpace(Title));

    /// <summary>
    /// async void leaves no task for a caller to observe, so failures of the add are caught here
    /// and shown to the user.
    /// </summary>
    private async void SaveCommandExecute()
    {
        try
        {
            // The title is trimmed, so "  Maths " is saved as "Maths".
            var course = await _commandService.AddCourse(Title.Trim(), SelectedColor.ColorString(), SelectedGradingSystem);
            Messenger.Send(new CourseAddedMessage());
            // The messages are sent only when AddCourse returns; after an exception only the error
            // box appears.
            Messenger.Send(new ReloadCourseMasterDetailMessage());
        }
        catch (Exception e)
        {
            await _messageBoxService.ShowAsync(string.Format(Resources.AddCourseErrorDescription, e.Message), Resources.AddCourseError);
        }
    }

    /// <summary>
    /// Nothing is written before Save, so cancelling leaves nothing to undo.
    /// </summary>
    public RelayCommand CancelSaveCommand => _cancelSaveCommand ??= new RelayCommand(() => { });
}
