using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The grading key dialog ("AddGradingKeyTemplate"); EditGradingKeyViewModel reuses it for an existing key.
/// </summary>
public class AddGradingKeyViewModel : ObservableRecipient
{
    protected readonly IDataService _dataService;

    protected Course _course;
    protected GradingKey _gradingKey;
    private RelayCommand _savePointsKeyCommand;

    public AddGradingKeyViewModel(IDataService dataService)
    {
        _dataService = dataService;
    }

    /// <summary>
    /// Must run before any property is read; it replaces the key with a new one tied to the course,
    /// so earlier input is dropped.
    /// </summary>
    public void Init(Course course, GradingSystemEnum gradingSystem)
    {
        _course = course;
        _gradingKey = new GradingKey { courseFK = course.id };
    }

    public virtual string ConfirmDialogLabel => Resources.Add;

    /// <summary>
    /// The properties write straight into the key; nothing is stored until SavePointsKeyCommand
    /// runs.
    /// </summary>
    public string Name
    {
        get => _gradingKey.name;
        set { _gradingKey.name = value; OnPropertyChanged(); }
    }

    public int? MaxPoints
    {
        get => _gradingKey.maxPoints;
        set { _gradingKey.maxPoints = value; OnPropertyChanged(); }
    }

    public bool UsePercent
    {
        get => _gradingKey.usePercent;
        set { _gradingKey.usePercent = value; OnPropertyChanged(); }
    }

    public RelayCommand SavePointsKeyCommand => _savePointsKeyCommand ??= new RelayCommand(SavePointsKeyCommandExecute);

    private void SavePointsKeyCommandExecute()
    {
        if (_gradingKey.IsNew)
        {
            _dataService.InsertObject(_gradingKey);
        }
        else
        {
            _dataService.UpdateObject(_gradingKey);
        }
        // Sent after an insert and after an update alike, so listeners re-read the keys either
        // way.
        Messenger.Send(new GradingKeysChangedMessage());
    }
}
