using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The checklists settings page; SettingsViewModel creates a new one per read and deactivates the old one.
/// </summary>
public class ChecklistsSettingsViewModel : ObservableRecipient
{
    private readonly IDataService _dataService;
    private readonly IRequestScopeFactory _requestScopeFactory;
    private readonly IContentDialogService _contentDialogService;

    private AsyncRelayCommand _addChecklistCommand;

    public ChecklistsSettingsViewModel(IDataService dataService, IRequestScopeFactory requestScopeFactory, IContentDialogService contentDialogService)
    {
        _dataService = dataService;
        _requestScopeFactory = requestScopeFactory;
        _contentDialogService = contentDialogService;
    }

    /// <summary>
    /// By due date; read again after each added checklist.
    /// </summary>
    public List<ChecklistViewModel> Checklists => _dataService.GetChecklists()
        .OrderBy(checklist => checklist.dueDate)
        .Select(_requestScopeFactory.CreateChecklist)
        .ToList();

    public AsyncRelayCommand AddChecklistCommand => _addChecklistCommand ??= new AsyncRelayCommand(async () =>
    {
        var vm = _requestScopeFactory.CreateAddChecklist(null);
        await _contentDialogService.ShowAsync(vm, Resources.AddChecklist, "AddChecklistTemplate", Resources.Add, vm.SaveCommand, Resources.Cancel);
        // The dialog closes on the click, before the button runs the save command.
        await Task.Yield();
        OnPropertyChanged(nameof(Checklists));
    });
}
