using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Backs the "show hidden courses" switch, which is the inverse of the stored HideCourses setting.
/// </summary>
public class CourseSortingViewModel : ObservableObject
{
    #region Services

    private readonly ITeacherStudioSettingsService _settingsService;

    #endregion

    #region private properties

    private IMasterDetail _masterDetail;

    #endregion

    #region .ctor: init services

    public CourseSortingViewModel(ITeacherStudioSettingsService settingsService)
    {
        _settingsService = settingsService;
    }

    #endregion

    public void Init(IMasterDetail masterDetail)
    {
        _masterDetail = masterDetail;
    }

    public bool ShowHiddenCourses
    {
        get => !_settingsService.HideCourses;
        set
        {
            // An unchanged value returns early, so the setting is not written and the list is not
            // re-sorted.
            if (value == !_settingsService.HideCourses)
                return;
            _settingsService.HideCourses = !value;
            OnPropertyChanged(nameof(ShowHiddenCourses));
            // Init must run before this setter, or the master detail it re-sorts is null.
            _masterDetail.Sort();
        }
    }
}
