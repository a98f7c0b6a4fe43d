using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// A category of the grading tree while it is edited.
/// </summary>
public class EditGradingCategoryViewModel : GradingCategoryViewModel
{
    public EditGradingCategoryViewModel(IDataService dataService, ITeacherStudioSettingsService settingsService, IContentDialogService contentDialogService,
        IRequestScopeFactory requestScopeFactory, ICommandService commandService)
        : base(dataService, settingsService, contentDialogService, requestScopeFactory, commandService)
    {
    }
}
