using System.Threading.Tasks;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using CommunityToolkit.Mvvm.Messaging;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Edit or delete an e-mail contact. SaveChanges stores the updated contact returned by the
/// service.
/// </summary>
public class EditEmailContactInfoViewModel : EditContactInfoViewModel
{
    public EditEmailContactInfoViewModel(IDataService dataService, IContentDialogService contentDialogService, ICommandService commandService) : base(dataService, contentDialogService, commandService)
    {
    }

    public override string Title => Resources.EditEmail;

    public override string ContentPlaceHolder => Resources.EmailWatermark;

    public override string Image => "\uE715";

    protected override async void PrimaryButtonCommandExecute()
    {
    }

    public async Task SaveChanges()
    {
        Contact = await CommandService.ChangeEmail(Contact!.id, Name, Content);
    }

    protected override async void SecondaryButtonCommandExecute()
    {
        // The edit dialog is cancelled first so that the confirmation dialog can be shown in its
        // place.
        ContentDialogService.Cancel();

        DialogResult result = await ContentDialogService.ShowConfirmationDialog(Resources.DeleteEmailHeader, Resources.DeleteEmailMessage, Resources.Delete, Resources.Cancel);
        if (result == DialogResult.Primary)
        {
            await CommandService.DeleteContact(Contact!.id);

            // Sent only after a confirmed delete, so listeners can reload the contact list.
            Messenger.Send(new ContactInfoDeletedMessage());
        }
    }
}
