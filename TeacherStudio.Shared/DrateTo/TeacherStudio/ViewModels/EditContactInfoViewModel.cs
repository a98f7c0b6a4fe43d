using System;
using System.Windows.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Dialog for changing or deleting an existing contact. Save is enabled only while the name or
/// content differs from the stored contact.
/// </summary>
public class EditContactInfoViewModel : ContentDialogViewModelBase
{
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;
    private string _name;
    private Contact? _contact;
    private string _content;
    private readonly IContentDialogService _contentDialogService;
    private ICommand? _secondaryButtonCommand;
    private ICommand? _tertiaryButtonCommand;

    public EditContactInfoViewModel(IDataService dataService, IContentDialogService contentDialogService, ICommandService commandService)
    {
        _dataService          = dataService;
        _contentDialogService = contentDialogService;
        _commandService       = commandService;
    }

    /// <summary>
    /// Copies the contact's values into the editable fields. Must run before the dialog is shown,
    /// since CanPrimaryButtonExecute dereferences the contact.
    /// </summary>
    public void Init(Contact contact)
    {
        _contact = contact ?? throw new ArgumentNullException("contact can't be null");
        _name    = _contact.contactName;
        _content = _contact.contactContent;
    }

    protected ICommandService CommandService => _commandService;

    protected IDataService DataService => _dataService;

    protected IContentDialogService ContentDialogService => _contentDialogService;

    /// <summary>
    /// This setter raises no change notification, so bindings keep the old contact.
    /// </summary>
    public Contact? Contact
    {
        get => _contact;
        set => _contact = value;
    }

    public virtual string ContentPlaceHolder => string.Empty;

    public override DrateTo.ServiceInterfaces.ContentDialogButton DefaultButton => DrateTo.ServiceInterfaces.ContentDialogButton.Primary;

    public override string DataTemplate => "EditContactInfoTemplate";

    /// <summary>
    /// Each change re-evaluates whether Save is enabled.
    /// </summary>
    public string Name
    {
        get => _name;
        set
        {
            if (SetProperty(ref _name, value))
            {
                PrimaryButtonRaiseCanExecuteChanged();
            }
        }
    }

    public string Content
    {
        get => _content;
        set
        {
            if (SetProperty(ref _content, value))
            {
                PrimaryButtonRaiseCanExecuteChanged();
            }
        }
    }

    public virtual string Image => string.Empty;

    public override string PrimaryButtonText => Resources.Save;

    public override string SecondaryButtonText => Resources.Delete;

    public override string TertiaryButtonText => Resources.Close;

    protected override void PrimaryButtonCommandExecute()
    {
        throw new NotImplementedException();
    }

    protected override bool CanPrimaryButtonExecute()
    {
        // Compares with the contact's stored values, so reverting an edit disables Save again.
        return _contact!.contactName != Name || _contact.contactContent != Content;
    }

    public override ICommand SecondaryButtonCommand
    {
        get
        {
            return _secondaryButtonCommand ??= new RelayCommand(SecondaryButtonCommandExecute);
        }
    }

    /// <summary>
    /// The base throws; subclasses provide delete.
    /// </summary>
    protected virtual void SecondaryButtonCommandExecute()
    {
        throw new NotSupportedException();
    }

    public override ICommand TertiaryButtonCommand
    {
        get
        {
            return _tertiaryButtonCommand ??= new RelayCommand(TertiaryButtonCommandExecute);
        }
    }

    protected virtual void TertiaryButtonCommandExecute()
    {
    }
}
