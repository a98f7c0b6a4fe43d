using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Picks a page of the signed-in user's OneNote notebooks, then of the root site's and the joined
/// teams' notebooks: notebook, then section, then page. SavePage links the chosen page to the
/// lesson, a site's or team's page with its "|site|" or "|team|" part.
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

    /// <summary>
    /// The caller cannot await this loading. The user's notebooks are always listed before the root
    /// site's.
    /// </summary>
    public async void Init(CourseAppointmentLessonPlanningViewModel lessonPlanning, Appointment appointment)
    {
        _appointment = appointment;
        foreach (var notebook in await _oneNoteService.GetHierarchy())
        {
            Notebooks.Add(new OneNoteNotebookViewModel { Notebook = notebook });
        }
        var site = await _oneNoteService.GetRootSite();
        // Without a root site, only the user's own notebooks are listed.
        if (site != null)
        {
            foreach (var notebook in await _oneNoteService.GetHierarchyBySite(site.Id))
            {
                Notebooks.Add(new OneNoteNotebookViewModel { Notebook = notebook });
            }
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
            // Runs only on a real change; reselecting the same notebook keeps its sections and
            // pages.
            if (SetProperty(ref _selectedNotebook, value))
            {
                Sections.Clear();
                // Pages and SelectedPage are cleared so that a page of the previous notebook
                // cannot be saved with the new notebook's site or team suffix.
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
                // Keeps the dialog's primary button in step with whether a page is chosen.
                ConfirmOneNoteSelectionCommand.NotifyCanExecuteChanged();
            }
        }
    }

    // Only enables the primary button; the caller saves the page once the dialog closes.
    public RelayCommand ConfirmOneNoteSelectionCommand
        => _confirmOneNoteSelectionCommand ??= new RelayCommand(() => { }, () => SelectedPage != null);

    public Task<Appointment> SavePage()
    {
        var notebook = SelectedNotebook!.Notebook;
        // Example: page id P in a site notebook with SiteId S gives "P|site|S"; a personal
        // notebook gives just "P".
        var page = SelectedPage!.Page.Id + (notebook.IsSiteNotebook ? "|site|" + notebook.SiteId : notebook.IsTeamsNotebook ? "|team|" + notebook.TeamsId : "");
        return _commandService.ChangeOneNotePage(_appointment.id, page);
    }

    private async void LoadPages(OneNoteSectionViewModel? section)
    {
        Pages.Clear();
        SelectedPage = null;
        if (section != null)
        {
            var notebook = SelectedNotebook!.Notebook;
            // The site or team id picks the call, using the same checks in the same order as
            // SavePage, site before team.
            var pages = notebook.IsSiteNotebook ? await _oneNoteService.GetPagesFromSectionInSite(notebook.SiteId, section.Section.Id)
                : notebook.IsTeamsNotebook ? await _oneNoteService.GetPagesFromSectionInTeam(notebook.TeamsId, section.Section.Id)
                : await _oneNoteService.GetPagesFromSection(section.Section.Id);
            foreach (var page in pages)
            {
                Pages.Add(new OneNotePageViewModel { Page = page });
            }
        }
    }
}
