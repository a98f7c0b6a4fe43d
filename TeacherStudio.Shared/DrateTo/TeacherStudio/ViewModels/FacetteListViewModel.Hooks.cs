using DrateTo.TeacherStudio.Models;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// The hooks a list page overrides: its start from the navigation parameter, its items and how
/// it follows the selection.
/// </summary>
public partial class FacetteListViewModel
{
    public virtual void Init(string navigationParams)
    {
    }

    protected virtual Task<List<Model>> GetItems() => Task.FromResult(new List<Model>());

    protected virtual void UpdateSelectedItem(Model selectedItem)
    {
    }

    protected virtual void SetInitialSelectedItem()
    {
        SelectedItem = Items.FirstOrDefault();
    }
}
