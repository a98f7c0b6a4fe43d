using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The grading key dialog for a stored key; saving updates it.
/// </summary>
public class EditGradingKeyViewModel : AddGradingKeyViewModel
{
    public EditGradingKeyViewModel(IDataService dataService) : base(dataService)
    {
    }

    public void Init(Course course, GradingKey gradingKey)
    {
        _course = course;
        _gradingKey = gradingKey;
    }

    public override string ConfirmDialogLabel => Resources.Save;
}
