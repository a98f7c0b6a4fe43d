using System;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Shows a student's home address; it can be looked up on a map (mobile only) or edited through an
/// input dialog.
/// </summary>
public class AddressContactInfoViewModel : ContactInfoViewModel
{
    private readonly IMapService _mapService;
    private readonly IPlatformService _platformService;
    private Student? _student;

    public AddressContactInfoViewModel(IMapService mapService, IContentDialogService contentDialogService, IDataService dataService,
        IRequestScopeFactory requestScopeFactory, ICommandService commandService, IPlatformService platformService)
        : base(contentDialogService, dataService, requestScopeFactory, commandService)
    {
        _mapService      = mapService;
        _platformService = platformService;
    }

    /// <summary>
    /// Must be called before Content or the edit command is used, since both dereference the
    /// student.
    /// </summary>
    public void Init(Student student)
    {
        _student = student ?? throw new ArgumentNullException(nameof(student));
    }

    public override string Name => Resources.Address;

    /// <summary>
    /// An empty or missing address shows "?". That "?" is also what a map search would receive.
    /// </summary>
    public override string Content => string.IsNullOrEmpty(_student!.address) ? "?" : _student.address;

    public override string Image => "\uE707";

    protected override bool CanExecuteContactInfoCommand()
    {
        return _platformService.IsMobile;
    }

    /// <summary>
    /// async void: exceptions from the search are not observed by the command.
    /// </summary>
    protected override async void ExecuteContactInfoCommandExecuteAsync()
    {
        await _mapService.Search(Content).ConfigureAwait(false);
    }

    protected override async void EditContactInfoCommandExecute()
    {
        (DialogResult dialogResult, string content) = await ContentDialogService.ShowInputTextDialog(Resources.EditAddress, Resources.EditStudentAddress, Resources.Save, Resources.Cancel, true, _student!.address ?? string.Empty);

        if (dialogResult == DialogResult.Primary)
        {
            // The student is replaced with the instance returned by the service, and Content is
            // raised manually because it is computed.
            _student = await CommandService.ChangeAddress(_student!.id, content);
            OnPropertyChanged(nameof(Content));
        }
    }
}
