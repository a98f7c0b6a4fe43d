using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.TeacherStudio.Localization;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Generic master/detail screen: a sorted list, filtered into FilteredItems, with one selected item
/// whose detail view model is rebuilt on each selection change. Subclasses supply sorting,
/// filtering, detail and item creation; the base versions throw.
/// </summary>
public class MasterDetailViewModel<TItemModel, TItemViewModel, TDetailViewModel, TSortingViewModel> : ObservableRecipient,
    IMasterDetail
    where TDetailViewModel : DetailViewModel
{
    #region fields

    private ObservableCollection<TItemViewModel> _filteredItems;
    private TItemViewModel? _previousSelectedItem;
    private TItemViewModel? _selectedItem;
    private TDetailViewModel? _detail;
    private TSortingViewModel? _sorting;
    private ObservableCollection<ItemFilterViewModel> _filters;
    private ItemFilterViewModel? _selectedFilter;
    private string? _query;
    private ListViewSelectionMode _listViewSelectionMode = ListViewSelectionMode.Single;
    private RelayCommand? _toggleSelectionCommand;
    private List<TItemViewModel> _multiSelectedItems = new();
    private RelayCommand? _deleteSelectedStudentsCommand;
    private RelayCommand? _addItemCommand;

    #endregion

    public MasterDetailViewModel()
    {
        _filteredItems = new ObservableCollection<TItemViewModel>();
        _filters       = new ObservableCollection<ItemFilterViewModel>();
    }

    #region properties

    /// <summary>
    /// Multi-selection is tracked separately from SelectedItem, and only through the Add/Remove
    /// methods below.
    /// </summary>
    protected List<TItemViewModel> MultiSelectedItems => _multiSelectedItems;

    public virtual bool IsFilteringAvailable => false;

    public virtual bool IsSortingAvailable => false;

    public virtual bool IsSearchingAvailable => false;

    public virtual bool IsMultiselectionAvailable => false;

    public ResourcesInstance LocalizedStrings => ResourcesInstance.Instance;

    public ObservableCollection<ItemFilterViewModel> Filters
    {
        get => _filters;
        set => SetProperty(ref _filters, value);
    }

    /// <summary>
    /// Picking a different filter re-runs Refresh and keeps the previous selection if it survives
    /// the filter. Setting the same filter again does nothing, and setting null skips the refresh.
    /// </summary>
    public ItemFilterViewModel SelectedFilter
    {
        get => _selectedFilter!;
        set
        {
            if (_selectedFilter == value)
            {
                return;
            }

            SetProperty(ref _selectedFilter, value);
            if (_selectedFilter is not null)
            {
                Refresh(true);
            }
        }
    }

    public string Query
    {
        get => _query!;
        set => SetProperty(ref _query, value);
    }

    /// <summary>
    /// Refresh reads and sorts this list, so it must be set before the first Refresh, Sort, Search
    /// or AddItem.
    /// </summary>
    public List<TItemViewModel> Items { get; set; }

    public ObservableCollection<TItemViewModel> FilteredItems
    {
        get => _filteredItems;
        set => SetProperty(ref _filteredItems, value);
    }

    /// <summary>
    /// Only a real change triggers the detail rebuild. A non-null value is remembered so that
    /// Refresh can restore it after the list is rebuilt.
    /// </summary>
    public TItemViewModel? SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (!SetProperty(ref _selectedItem, value))
            {
                return;
            }

            SelectedItemChanged();

            if (_selectedItem is not null)
            {
                _previousSelectedItem = _selectedItem;
            }
        }
    }

    public TDetailViewModel? Detail
    {
        get => _detail;
        set => SetProperty(ref _detail, value);
    }

    /// <summary>
    /// Created lazily on first access, so CreateSorting is never called on screens that don't read
    /// Sorting.
    /// </summary>
    public TSortingViewModel Sorting
    {
        get
        {
            if (_sorting is null)
            {
                _sorting = CreateSorting();
            }

            return _sorting!;
        }
    }

    public ListViewSelectionMode ListViewSelectionMode
    {
        get => _listViewSelectionMode;
        set => SetProperty(ref _listViewSelectionMode, value);
    }

    public bool IsMultiSelectionActive => _listViewSelectionMode == ListViewSelectionMode.Multiple;

    public string SelectionModeButtonText => IsMultiSelectionActive ?
        Resources.Cancel :
        Resources.Select;

    #endregion

    #region events

    public event EventHandler? OnRefreshFinished;

    #endregion

    #region commands

    public RelayCommand ToggleSelectionCommand
    {
        get
        {
            return _toggleSelectionCommand ??= new RelayCommand(ToggleSelectionCommandExecute);
        }
    }

    private void ToggleSelectionCommandExecute()
    {
        ToggleSelection();
    }

    /// <summary>
    /// The two derived properties depend on the mode but are not raised by its setter, so they are
    /// raised here.
    /// </summary>
    protected void ToggleSelection()
    {
        if (IsMultiSelectionActive)
        {
            ListViewSelectionMode = ListViewSelectionMode.Single;
        }
        else
        {
            ListViewSelectionMode = ListViewSelectionMode.Multiple;
        }

        OnPropertyChanged(nameof(IsMultiSelectionActive));
        OnPropertyChanged(nameof(SelectionModeButtonText));
    }

    public RelayCommand DeleteSelectedItemsCommand
    {
        get { return _deleteSelectedStudentsCommand ??= new RelayCommand(DeleteSelectedItemsCommandExecute, CanDeleteSelectedStudents); }
    }

    private bool CanDeleteSelectedStudents()
    {
        return _multiSelectedItems.Count > 0;
    }

    /// <summary>
    /// The base throws; subclasses that offer multi-selection must override it.
    /// </summary>
    protected virtual void DeleteSelectedItemsCommandExecute()
    {
        throw new NotImplementedException("DeleteSelectedItemsCommand has not been implemented");
    }

    public RelayCommand AddItemCommand
    {
        get { return _addItemCommand ??= new RelayCommand(AddItemCommandExecute); }
    }

    protected virtual void AddItemCommandExecute()
    {
        throw new NotImplementedException("AddItemCommandExecute");
    }

    #endregion

    #region methods

    /// <summary>
    /// The field is set directly instead of through Query, so no property change is raised for it;
    /// the refresh then uses the new text.
    /// </summary>
    public Task Search(string queryText)
    {
        _query = queryText;
        Refresh(true);
        return Task.CompletedTask;
    }

    public virtual Task LoadItems()
    {
        Items?.Clear();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The old detail is deactivated before it is replaced, so it stops receiving messages.
    /// Clearing the selection drops the detail without deactivating it.
    /// </summary>
    protected virtual void SelectedItemChanged()
    {
        if (_selectedItem is null)
        {
            Detail = default;
            return;
        }

        if (Detail is not null)
        {
            Detail.IsActive = false;
        }

        Detail = CreateDetail(_selectedItem);
    }

    protected virtual TDetailViewModel CreateDetail(TItemViewModel itemViewModel)
    {
        throw new NotImplementedException();
    }

    protected virtual TSortingViewModel CreateSorting()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The sort replaces Items, and FilteredItems is always a new collection, so views must rebind
    /// to it rather than hold the old instance. With restoreSelection, the previous item is kept if
    /// it is still visible; otherwise the first item is chosen, or null when the list is empty.
    /// </summary>
    public virtual Task Refresh(bool restoreSelection)
    {
        Items = SortItems(Items);

        // The lazy query is consumed once here by the collection constructor.
        var filteredItems = Items.Where(item => Filter(item));
        FilteredItems = new ObservableCollection<TItemViewModel>(filteredItems);

        if (restoreSelection)
        {
            if (_previousSelectedItem is not null && FilteredItems.Contains(_previousSelectedItem))
            {
                SelectedItem = _previousSelectedItem;
            }
            else
            {
                // take first item
                SelectedItem = FilteredItems.FirstOrDefault();
            }
        }

        OnRefreshFinished?.Invoke(this, EventArgs.Empty);

        return Task.CompletedTask;
    }

    protected virtual bool Filter(TItemViewModel item)
    {
        throw new NotImplementedException();
    }

    public Task Sort()
    {
        return Refresh(true);
    }

    protected virtual List<TItemViewModel> SortItems(List<TItemViewModel> items)
    {
        throw new NotImplementedException();
    }

    public virtual void SelectNextItem()
    {
        // If nothing is selected, IndexOf returns -1, so this selects the first item of a
        // non-empty list.
        int indexOfCurrentItem = _filteredItems.IndexOf(SelectedItem);
        if (indexOfCurrentItem < _filteredItems.Count - 1)
        {
            SelectedItem = _filteredItems[indexOfCurrentItem + 1];
        }
    }

    public virtual void SelectPreviousItem()
    {
        // Index 0 and "not found" (-1) both leave the selection unchanged.
        int indexOfCurrentItem = _filteredItems.IndexOf(SelectedItem);
        if (indexOfCurrentItem > 0)
        {
            SelectedItem = _filteredItems[indexOfCurrentItem - 1];
        }
    }

    /// <summary>
    /// Every element must be a TItemViewModel or the cast throws. Duplicates are not filtered, so
    /// the same item can be added twice.
    /// </summary>
    public void AddItemsToMultiSelection(IList<object> items)
    {
        _multiSelectedItems.AddRange(items.Cast<TItemViewModel>());
        DeleteSelectedItemsCommand.NotifyCanExecuteChanged();
    }

    public void RemoveItemsFromMultiSelection(IList<object> items)
    {
        if (items is null)
        {
            return;
        }

        // Remove takes out only the first match per call, so an item added twice needs two
        // removals.
        for (int i = items.Count - 1; i >= 0; i--)
        {
            _multiSelectedItems.Remove((TItemViewModel)items[i]);
        }

        DeleteSelectedItemsCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Refresh runs without restoring the selection so that the new item can be selected straight
    /// after. Any other type throws.
    /// </summary>
    public void AddItem(object item)
    {
        if (item is TItemModel model)
        {
            var viewModel = CreateItemViewModel(model);
            Items.Add(viewModel);
            Refresh(false);
            SelectedItem = viewModel;
        }
        else
        {
            throw new NotSupportedException("AddItem");
        }
    }

    protected virtual TItemViewModel CreateItemViewModel(TItemModel model)
    {
        throw new NotImplementedException("CreateItemViewModel");
    }
    #endregion
}
