using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Placeholder entry in a course selection list that shows only a fixed title and has no real
/// course behind it.
/// </summary>
public class DummySelectionItemViewModel : CourseViewModel
{
    private string _displayTitle;
    
    public DummySelectionItemViewModel(IDataService dataService, INavigationService navigationService, IDispatcherService dispatcherService, ITeacherStudioSettingsService settingsService, ILauncherService launcherService, IStorageService storageService, IContentDialogService contentDialogService, IFlyoutService flyoutService, IPlatformService platformService, ITileService tileService, ILoggingService loggingService, IExcelService excelService, IEmailService emailService, IMessageBoxService messageBoxService, IRequestScopeFactory requestScopeFactory, ICommandService commandService, IAssetsService assetsService) 
        : base(dataService, navigationService, dispatcherService, settingsService, launcherService, storageService, contentDialogService, flyoutService, platformService, tileService, loggingService, excelService, emailService, messageBoxService, requestScopeFactory, commandService, assetsService)
    {
    }

    public void Init(string displayTitle)
    {
        _displayTitle = displayTitle;
    }

    /// <summary>
    /// Left empty so this placeholder subscribes to no messages, unlike a real course entry.
    /// </summary>
    protected override void RegisterMessages()
    {
    }

    /// <summary>
    /// All title variants return the same text given to Init, and stay null until Init is called.
    /// </summary>
    public override string DisplayTitle => _displayTitle;
    public override string DisplayLongTitle => _displayTitle;
    public override string DisplayCourseTermTitleShort => _displayTitle;
    public override string Color => "#000000";
}
