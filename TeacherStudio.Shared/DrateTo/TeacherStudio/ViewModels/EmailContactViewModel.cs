using CommunityToolkit.Mvvm.Messaging;

namespace DrateTo.TeacherStudio.ViewModels;

public class EmailContactViewModel : ContactBaseViewModel
{
    public override string GetContactType() => "mail";

    /// <summary>
    /// Sends itself under the token "SelectEmailContact"; receivers must register with that token.
    /// </summary>
    protected override void SelectCommandExecute() => Messenger.Send(this, "SelectEmailContact");
}
