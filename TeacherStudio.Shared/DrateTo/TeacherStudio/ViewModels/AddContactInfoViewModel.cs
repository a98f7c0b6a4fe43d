using System;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Base dialog for adding a contact to a student. Add is enabled only when both name and content
/// are non-empty.
/// </summary>
public class AddContactInfoViewModel : ContentDialogViewModelBase
{
    private readonly IDataService _dataService;
    private readonly ICommandService _commandService;
    private string _name;
    private string _content;
    private Student? _student;

    public AddContactInfoViewModel(IDataService dataService, ICommandService commandService)
    {
        _dataService    = dataService;
        _commandService = commandService;
    }

    public ICommandService CommandService => _commandService;

    /// <summary>
    /// Accepts null without checking; the subclasses' SaveChanges then fails when they read the
    /// student's id.
    /// </summary>
    public void Init(Student student)
    {
        _student = student;
    }

    public IDataService DataService => _dataService;

    protected Student? Student => _student;

    /// <summary>
    /// Each change re-evaluates whether Add is enabled.
    /// </summary>
    public string Name
    {
        get => _name;
        set
        {
            if (SetProperty(ref _name, value))
            {
                RaisePrimaryButtonCanExecuteChanged();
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
                RaisePrimaryButtonCanExecuteChanged();
            }
        }
    }

    public virtual string ContentPlaceHolder => string.Empty;

    public override string SecondaryButtonText => Resources.Cancel;

    public override string DataTemplate => "AddContactInfoTemplate";

    public virtual string Image => string.Empty;

    public override string PrimaryButtonText => Resources.Add;

    protected override void PrimaryButtonCommandExecute()
    {
        throw new NotImplementedException();
    }

    protected override bool CanPrimaryButtonExecute()
    {
        // Whitespace-only text still counts as filled in.
        return !string.IsNullOrEmpty(_name) && !string.IsNullOrEmpty(_content);
    }
}
