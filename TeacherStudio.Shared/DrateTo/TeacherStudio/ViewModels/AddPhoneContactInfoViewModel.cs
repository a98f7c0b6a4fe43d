using System.Threading.Tasks;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Add-phone dialog; SaveChanges does the work, so the primary button's own action does nothing.
/// </summary>
public class AddPhoneContactInfoViewModel : AddContactInfoViewModel
{
    public AddPhoneContactInfoViewModel(IDataService dataService, ICommandService commandService) : base(dataService, commandService)
    {
    }

    public override string Title => Resources.AddPhone;

    public override string ContentPlaceHolder => Resources.PhoneWatermark;

    public override string Image => "\uE717";

    protected override void PrimaryButtonCommandExecute()
    {
    }

    public async Task SaveChanges()
    {
        // Throws if Init was not called with a student.
        await CommandService.AddPhone(Student.id, Name, Content);
    }
}
