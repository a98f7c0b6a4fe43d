using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Picks a page of the signed-in user's OneNote notebooks: notebook, then section, then page.
/// SavePage links the chosen page to the lesson.
/// </summary>
public class SelectOneNotePageViewModel : ObservableObject
{
    private readonly IOneNoteService _oneNoteService;
    private readonly ICommandService _commandService;
    private Appointment _appointment;
    private OneNoteNotebookViewModel? _selectedNotebook;
    private OneNoteSectionViewModel? _selectedSection;
    private OneNotePageViewModel? _selectedPage;
    private RelayCommand? _confirmOneNoteSelectionCommand;

    public SelectOneNotePageViewModel(IOneNoteService oneNoteService, ICommandService commandService)
    {
        _oneNoteService = oneNoteService;
        _commandService = commandService;
    }

    public async void Init(CourseAppointmentLessonPlanningViewModel lessonPlanning, Appointment appointment)
    {
        _appointment = appointment;
        foreach (var notebook in await _oneNoteService.GetHierarchy())
        {
            Notebooks.Add(new OneNoteNotebookViewModel { Notebook = notebook });
        }
    }

    public ObservableCollection<OneNoteNotebookViewModel> Notebooks { get; } = new();
    public ObservableCollection<OneNoteSectionViewModel> Sections { get; } = new();
    public ObservableCollection<OneNotePageViewModel> Pages { get; } = new();

    public OneNoteNotebookViewModel? SelectedNotebook
    {
        get => _selectedNotebook;
        set
        {
            if (SetProperty(ref _selectedNotebook, value))
            {
                Sections.Clear();
                Pages.Clear();
                SelectedPage = null;
                foreach (var section in value?.Notebook.Sections ?? [])
                {
                    Sections.Add(new OneNoteSectionViewModel { Section = section });
                }
            }
        }
    }

    public OneNoteSectionViewModel? SelectedSection
    {
        get => _selectedSection;
        set
        {
            if (SetProperty(ref _selectedSection, value))
            {
                LoadPages(value);
            }
        }
    }

    public OneNotePageViewModel? SelectedPage
    {
        get => _selectedPage;
        set
        {
            if (SetProperty(ref _selectedPage, value))
            {
                ConfirmOneNoteSelectionCommand.NotifyCanExecuteChanged();
            }
        }
    }

    // Only enables the primary button; the caller saves the page once the dialog closes.
    public RelayCommand ConfirmOneNoteSelectionCommand
        => _confirmOneNoteSelectionCommand ??= new RelayCommand(() => { }, () => SelectedPage != null);

    public Task<Appointment> SavePage() => _commandService.ChangeOneNotePage(_appointment.id, SelectedPage!.Page.Id);

    private async void LoadPages(OneNoteSectionViewModel? section)
    {
        Pages.Clear();
        SelectedPage = null;
        if (section != null)
        {
            foreach (var page in await _oneNoteService.GetPagesFromSection(section.Section.Id))
            {
                Pages.Add(new OneNotePageViewModel { Page = page });
            }
        }
    }
}
