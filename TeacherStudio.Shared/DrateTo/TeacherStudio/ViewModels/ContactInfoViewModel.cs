using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Base for one row of a student's contact details, with an execute command and an edit command.
/// Subclasses override Name, Content, Image and the command bodies; the base bodies throw.
/// </summary>
public class ContactInfoViewModel : ObservableObject
{
    private readonly IContentDialogService _contentDialogService;
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private RelayCommand? _executeContactInfoCommand;
    private RelayCommand? _editContactInfoCommand;

    public ContactInfoViewModel(IContentDialogService contentDialogService, IDataService dataService, IRequestScopeFactory requestScopeFactory, ICommandService commandService)
    {
        _contentDialogService = contentDialogService;
        _dataService          = dataService;
        _requestScopeFactory  = requestScopeFactory;
        _commandService       = commandService;
    }

    protected ICommandService CommandService => _commandService;

    protected IContentDialogService ContentDialogService => _contentDialogService;

    protected IDataService DataService => _dataService;

    protected IRequestScopeFactory RequestScopeFactory => _requestScopeFactory;

    public virtual string Name => string.Empty;

    public virtual string Content => string.Empty;

    public virtual string Image => string.Empty;

    #region commands

    public RelayCommand ExecuteContactInfoCommand
    {
        get
        {
            // The can-execute check is read by the command; this code never raises
            // NotifyCanExecuteChanged for it.
            return _executeContactInfoCommand ??= new RelayCommand(ExecuteContactInfoCommandExecuteAsync, CanExecuteContactInfoCommand);
        }
    }

    protected virtual bool CanExecuteContactInfoCommand()
    {
        return true;
    }

    /// <summary>
    /// Being async void, this exception surfaces on the synchronization context instead of reaching
    /// the command caller.
    /// </summary>
    protected virtual async void ExecuteContactInfoCommandExecuteAsync()
    {
        throw new NotImplementedException();
    }

    public RelayCommand EditContactInfoCommand
    {
        get
        {
            return _editContactInfoCommand ??= new RelayCommand(EditContactInfoCommandExecute);
        }
    }

    protected virtual async void EditContactInfoCommandExecute()
    {
        throw new NotImplementedException();
    }

    #endregion
}
