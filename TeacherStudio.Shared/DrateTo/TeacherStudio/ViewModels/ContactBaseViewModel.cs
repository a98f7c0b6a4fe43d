using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One editable contact of a student. Name and content are kept here until the student is saved.
/// </summary>
public abstract class ContactBaseViewModel : ObservableRecipient
{
    private Contact _contact;
    private string _name;
    private string _contactContent;
    private RelayCommand? _deleteCommand;
    private RelayCommand? _selectCommand;

    public void Init(Contact contact, bool isNew)
    {
        _contact = contact;
        _name = contact.contactName;
        _contactContent = contact.contactContent;
        IsNew = isNew;
    }

    public Contact Contact => _contact;

    /// <summary>
    /// True for a contact added in the editor and not yet saved.
    /// </summary>
    public bool IsNew { get; private set; }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    public string ContactContent
    {
        get => _contactContent;
        set => SetProperty(ref _contactContent, value);
    }

    /// <summary>
    /// "phone" or "mail", as Contact.contactType.
    /// </summary>
    public abstract string GetContactType();

    public ContactViewModelState ToState() => new(Name, ContactContent);

    public RelayCommand DeleteCommand => _deleteCommand ??= new RelayCommand(() => Messenger.Send(new DeleteContactMessage(_contact)));

    public RelayCommand SelectCommand => _selectCommand ??= new RelayCommand(SelectCommandExecute);

    /// <summary>
    /// Sends this contact, typed as its subclass, to the student editor.
    /// </summary>
    protected abstract void SelectCommandExecute();
}
