using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// An entry of a checklist that can be checked; SaveChanges writes what checking it means.
/// </summary>
public abstract class BaseChecklistItemViewModel(ITeacherStudioSettingsService settingsService) : ObservableRecipient
{
    private readonly ITeacherStudioSettingsService _settingsService = settingsService;
    private bool _isChecked;

    public void Init(BaseChecklistViewModel parentChecklist)
    {
        ParentChecklist = parentChecklist;
    }

    public BaseChecklistViewModel ParentChecklist { get; private set; }

    /// <summary>
    /// The icons depend on the check, so they are raised with it.
    /// </summary>
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            if (SetProperty(ref _isChecked, value))
            {
                OnPropertyChanged(nameof(Image));
                OnPropertyChanged(nameof(AndroidIconText));
                OnPropertyChanged(nameof(ModifierIcon));
            }
        }
    }

    public abstract string DisplayTitle { get; }
    public abstract string DisplaySubTitle { get; }
    public abstract Uri Image { get; }
    public abstract string IconText { get; }
    public abstract string AndroidIconText { get; }
    public abstract string ModifierIcon { get; }
    public abstract Task SaveChanges();
}
