using CommunityToolkit.Mvvm.Messaging;

namespace DrateTo.TeacherStudio.ViewModels;

public class PhoneContactViewModel : ContactBaseViewModel
{
    public override string GetContactType() => "phone";

    /// <summary>
    /// The token limits delivery to recipients registered for "SelectPhoneContact".
    /// </summary>
    protected override void SelectCommandExecute() => Messenger.Send(this, "SelectPhoneContact");
}
