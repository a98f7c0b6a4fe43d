namespace DrateTo.TeacherStudio.XamarinForms.Services;

/// <summary>
/// Direction of navigation for state preservation.
/// </summary>
public enum NavigationMode
{
    /// <summary>New page visit - fresh state.</summary>
    New,
    
    /// <summary>Returning via back button - restore prior position.</summary>
    Back,
    
    /// <summary>Navigating forward (rare but possible).</summary>
    Forward,
    
    /// <summary>Soft refresh - update data but preserve selection.</summary>
    Refresh
}

/// <summary>
/// Lifecycle hooks for main navigation pages.
/// </summary>
public interface INavigationPage
{
    /// <summary>
    /// Called when page becomes the active root.
    /// Load data, restore state, initialize.
    /// </summary>
    void NavigatedTo(NavigationMode mode);
    
    /// <summary>
    /// Called when navigating away from this page.
    /// Save state, cleanup subscriptions.
    /// </summary>
    void NavigatedFrom();
}

/// <summary>
/// Pages that support state save/restore.
/// </summary>
public interface IPreserveState
{
    /// <summary>
    /// Restore state from PageState.
    /// </summary>
    void LoadState(PageState state, NavigationMode mode);
}

/// <summary>
/// Standard keys for common state properties.
/// </summary>
public static class NavigationStateKeys
{
    /// <summary>
    /// These strings are shared keys into saved page state, so renaming a value breaks lookup of
    /// selections saved under the old name.
    /// </summary>
    public const string SelectedTab = "SelectedTab";
    public const string SelectedTerm = "SelectedTerm";
    public const string SelectedStudent = "SelectedStudent";
    /// <summary>
    /// The saved position is an index, so after a refresh changes the list it may point past the
    /// end and should be range-checked before use.
    /// </summary>
    public const string SelectedIndex = "SelectedIndex";
}
