using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using CommunityToolkit.Mvvm.Input;

namespace DrateTo.TeacherStudio.ViewModels;

public partial class FacetteListViewModel : ObservableRecipient
{
    readonly IDataService _dataService;
    readonly INavigationService _navigationService;
    readonly IRequestScopeFactory _requestScopeFactory;
    readonly IDispatcherService _dispatcherService;
    readonly ICommandService _commandService;

    List<FacetteItemViewModel> _facettes;
    FacetteItemViewModel _selectedFacette;
    List<Model> _items;
    bool _isLoadingItems;
    Model _selectedItem;

    readonly System.Threading.SemaphoreSlim _mutex;
    bool _isLoadedHasItems;

    public event EventHandler SelectedItemChanged;

    public event EventHandler BeforeSelectedItemChange;

    List<TabItemViewModel> _lessonTabItems;

    public FacetteListViewModel(
        IDataService dataService, INavigationService navigationService, IRequestScopeFactory requestScopeFactory, IDispatcherService dispatcherService, ICommandService commandService)
    {
        _dataService = dataService;
        _navigationService = navigationService;
        _requestScopeFactory = requestScopeFactory;
        _dispatcherService = dispatcherService;
        _commandService = commandService;

        _facettes = new List<FacetteItemViewModel>();

        _mutex = new System.Threading.SemaphoreSlim(1);

        // -1 marks that no tab was requested until Init supplies one.
        InitialTab = -1;
    }

    public virtual void Init(int initialTab)
    {
        InitialTab = initialTab;
    }

    /// <summary>
    /// Built once on first access and then reused, so bindings see the same list instance every
    /// time.
    /// </summary>
    public List<TabItemViewModel> LessonTabItems
    {
        get
        {
            return _lessonTabItems ??= new List<TabItemViewModel>
            {
                new TabItemViewModel { Text = Resources.Attendance, Icon = "\uE713" },
                new TabItemViewModel { Text = Resources.Grading, Icon = "\uE713" },
                new TabItemViewModel { Text = Resources.LessonPlaning, Icon = "\uE713" },
                new TabItemViewModel { Text = Resources.Preparations, Icon = "\uE713" }
            };
        }
    }
    
    public virtual Course Course
    {
        get;
        private set;
    }

    public int InitialTab
    {
        get;
        private set;
    }

    public virtual string HeaderBarTemplate
    {
        get
        {
            return string.Empty;
        }
    }

    public virtual string CommandBarTemplate
    {
        get
        {
            return string.Empty;
        }
    }

    protected ICommandService CommandService
    {
        get
        {
            return _commandService;
        }
    }

    protected IDataService DataService
    {
        get
        {
            return _dataService;
        }
    }

    protected INavigationService NavigationService
    {
        get
        {
            return _navigationService;
        }
    }

    protected IRequestScopeFactory RequestScopeFactory
    {
        get
        {
            return _requestScopeFactory;
        }
    }

    public virtual string Title
    {
        get
        {
            return string.Empty;
        }
    }

    public virtual string Subtitle
    {
        get
        {
            return string.Empty;
        }
    }

    public string CompleteTitle
    {
        get
        {
            // Always has a space between the parts, so with both empty this yields a single space.
            return Title + " " + Subtitle;
        }
    }

    public virtual string Color
    {
        get
        {
            return null;
        }
    }

    public virtual List<FacetteItemViewModel> Facettes
    {
        get
        {
            return _facettes;
        }
        private set
        {
            _facettes = value;
        }
    }

    public FacetteItemViewModel SelectedFacette
    {
        get
        {
            return _selectedFacette;
        }
        set
        {
            SetProperty(ref _selectedFacette, value);
        }
    }

    public List<Model> Items
    {
        get
        {
            return _items;
        }
        set
        {
            SetProperty(ref _items, value);
        }
    }

    public Model SelectedItem
    {
        get
        {
            return _selectedItem;
        }
        // After storing the new value, dependents are refreshed in order: the subclass hook, the
        // enabled state of both step commands, then every facet.
        set
        {
            SetProperty(ref _selectedItem, value);
            UpdateSelectedItem(SelectedItem);
            NextItemCommand.NotifyCanExecuteChanged();
            PreviousItemCommand.NotifyCanExecuteChanged();
            foreach (FacetteItemViewModel f in Facettes)
            {
                f.UpdateSelectedItem(SelectedItem);
            }
        }
    }

    public bool IsLoadingItems
    {
        get
        {
            return _isLoadingItems;
        }
        set
        {
            SetProperty(ref _isLoadingItems, value);
        }
    }

    public bool IsLoadedHasItems
    {
        get
        {
            return _isLoadedHasItems;
        }
        set
        {
            SetProperty(ref _isLoadedHasItems, value);
        }
    }

    /// <summary>
    /// Yields -1 when nothing is selected or the selection is not in Items, and throws if Items is
    /// still null.
    /// </summary>
    public int SelectedItemIndex
    {
        get
        {
            return Items.IndexOf(SelectedItem);
        }
    }

    public virtual RelayCommand UpCommand
    {
        get
        {
            return null;
        }
    }

    RelayCommand _nextItemCommand;

    public RelayCommand NextItemCommand
    {
        get
        {
            return _nextItemCommand ??= new RelayCommand(NextItemCommandExecute, CanNextItemCommand);
        }
    }

    /// <summary>
    /// Disabled on the last item, so stepping forward never indexes past the end of Items.
    /// </summary>
    private bool CanNextItemCommand()
    {
        return SelectedItem != null && SelectedItem != Items?.LastOrDefault();
    }

    private void NextItemCommandExecute()
    {
        // The step runs later through the dispatcher; the index is looked up again inside the
        // callback, so it uses the selection current at that moment.
        _dispatcherService.BeginInvoke(() =>
        {
            int nextIndex = Items.IndexOf(SelectedItem) + 1;
            if (nextIndex >= Items.Count)
            {
                return;
            }
            SelectedItem = Items[nextIndex];
            NextItemCommand.NotifyCanExecuteChanged();
            PreviousItemCommand.NotifyCanExecuteChanged();
        }, true);
    }

    RelayCommand _previousItemCommand;

    public virtual RelayCommand PreviousItemCommand
    {
        get
        {
            return _previousItemCommand ??= new RelayCommand(PreviousItemCommandExecute, CanPreviousItemCommand);
        }
    }

    /// <summary>
    /// Disabled on the first item, so stepping back never reaches index -1.
    /// </summary>
    private bool CanPreviousItemCommand()
    {
        return SelectedItem != null && SelectedItem != Items?.FirstOrDefault();
    }

    private void PreviousItemCommandExecute()
    {
        _dispatcherService.BeginInvoke(() =>
        {
            int previousIndex = Items.IndexOf(SelectedItem) - 1;
            if (previousIndex < 0)
            {
                return;
            }
            SelectedItem = Items[previousIndex];
            NextItemCommand.NotifyCanExecuteChanged();
            PreviousItemCommand.NotifyCanExecuteChanged();
        }, true);
    }

    protected void CallSelectedItemChanged()
    {
        SelectedItemChanged?.Invoke(this, new EventArgs());
    }

    protected void CallBeforeSelectedItemChange()
    {
        BeforeSelectedItemChange?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Serialized with the mutex so overlapping reloads cannot interleave their assignments to
    /// Items and the selection.
    /// </summary>
    public async Task LoadItems(bool setInitialSelectedItem = true)
    {
        await _mutex.WaitAsync();
        try
        {
            IsLoadingItems = true;
            Items = await GetItems();
            if (setInitialSelectedItem)
            {
                SetInitialSelectedItem();
            }
            // Set after the initial selection so the has-items flag reflects the list that was
            // just loaded.
            IsLoadedHasItems = Items.Count > 0;
        }
        catch (System.Exception)
        {
        }
        finally
        {
            IsLoadingItems = false;
            _mutex.Release();
        }
    }

    /// <summary>
    /// Title and Subtitle are computed, so changes in them must be raised by hand, including the
    /// combined CompleteTitle.
    /// </summary>
    public void UpdateHeader()
    {
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(Subtitle));
        OnPropertyChanged(nameof(CompleteTitle));
    }
}
