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
        // A copy, so that only Save changes the key the list shows.
        _gradingKey = new GradingKey { id = gradingKey.id, courseFK = gradingKey.courseFK, name = gradingKey.name, maxPoints = gradingKey.maxPoints, usePercent = gradingKey.usePercent };
    }

    public override string ConfirmDialogLabel => Resources.Save;
}
