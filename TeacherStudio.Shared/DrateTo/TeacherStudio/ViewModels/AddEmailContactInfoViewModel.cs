using System.Threading.Tasks;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Add-e-mail dialog; SaveChanges does the work, so the primary button's own action does nothing.
/// </summary>
public class AddEmailContactInfoViewModel : AddContactInfoViewModel
{
    public AddEmailContactInfoViewModel(IDataService dataService, ICommandService commandService) : base(dataService, commandService)
    {
    }

    public override string Title => Resources.AddEmail;

    public override string ContentPlaceHolder => Resources.EmailWatermark;

    public override string Image => "\uE715";

    protected override void PrimaryButtonCommandExecute()
    {
    }

    public async Task SaveChanges()
    {
        // Throws if Init was not called with a student.
        await CommandService.AddEmail(Student.id, Name, Content);
    }
}
