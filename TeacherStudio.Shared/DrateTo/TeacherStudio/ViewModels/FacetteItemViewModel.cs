using CommunityToolkit.Mvvm.ComponentModel;

namespace DrateTo.TeacherStudio.ViewModels;

public partial class FacetteItemViewModel : ObservableRecipient
{
    bool _isLoading;
    bool _isLoaded;

    readonly System.Threading.SemaphoreSlim _mutex;

    bool _isLoadedHasItems;
    bool _isLoadedHasNoItems;

    public FacetteItemViewModel()
    {
        _mutex = new System.Threading.SemaphoreSlim(1);
    }

    protected System.Threading.SemaphoreSlim Mutex
    {
        get
        {
            return _mutex;
        }
    }

    public bool IsLoading
    {
        get
        {
            return _isLoading;
        }
        set
        {
            SetProperty(ref _isLoading, value);
        }
    }

    public bool IsLoaded
    {
        get
        {
            return _isLoaded;
        }
        set
        {
            SetProperty(ref _isLoaded, value);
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

    public bool IsLoadedHasNoItems
    {
        get
        {
            return _isLoadedHasNoItems;
        }
        set
        {
            SetProperty(ref _isLoadedHasNoItems, value);
        }
    }

    /// <summary>
    /// Clears IsLoaded before waiting on the mutex, so a view sees the item as not loaded even
    /// while an earlier load still holds the lock.
    /// </summary>
    public virtual async System.Threading.Tasks.Task LoadAsync()
    {
        IsLoaded = false;

        // Loads and updates are serialized through one semaphore with a count of 1, so only one of
        // LoadInternalAsync, UpdateInternalAsync or a passed function runs at a time.
        await _mutex.WaitAsync();
        try
        {
            IsLoading = true;
            await LoadInternalAsync();
            // Set only when the work completes; if it throws, IsLoaded stays false while IsLoading
            // is still reset and the mutex released.
            IsLoaded = true;
        }
        finally
        {
            IsLoading = false;
            _mutex.Release();
        }
    }

    /// <summary>
    /// The synchronous path runs no loading work and does not take the mutex; it only marks the
    /// item as loaded.
    /// </summary>
    public virtual void Load()
    {
        IsLoaded = true;
    }

    public async System.Threading.Tasks.Task UpdateAsync()
    {
        IsLoaded = false;

        await _mutex.WaitAsync();
        try
        {
            IsLoading = true;
            await UpdateInternalAsync();
            IsLoaded = true;
        }
        finally
        {
            IsLoading = false;
            _mutex.Release();
        }
    }

    /// <summary>
    /// The type parameter T is not used in the body; only func is awaited under the mutex.
    /// </summary>
    public async System.Threading.Tasks.Task UpdateAsync<T>(System.Func<System.Threading.Tasks.Task> func)
    {
        IsLoaded = false;

        await _mutex.WaitAsync();
        try
        {
            IsLoading = true;
            await func();
            IsLoaded = true;
        }
        finally
        {
            IsLoading = false;
            _mutex.Release();
        }
    }

    /// <summary>
    /// Yields so the default load is truly asynchronous and returns to the caller before
    /// completing.
    /// </summary>
    protected virtual async System.Threading.Tasks.Task LoadInternalAsync()
    {
        await System.Threading.Tasks.Task.Yield();
    }
}
