using DrateTo.TeacherStudio.ViewModels;

namespace ViewModels;

/// <summary>
/// A view model that offers its commands as menu items.
/// </summary>
public interface IHasMenuItems
{
    List<MenuItemViewModel> GetMenuItems();
}
