using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The hooks a facet overrides: its tab title, the list's selection reaching it, and its update.
/// </summary>
public partial class FacetteItemViewModel
{
    public virtual string Title => string.Empty;

    public virtual void UpdateSelectedItem(Model selectedItem)
    {
    }

    // By default an update loads again.
    protected virtual System.Threading.Tasks.Task UpdateInternalAsync() => LoadInternalAsync();
}
