using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Media;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Controls;

/// <summary>
/// The lesson menu of a schedule or agenda item: on opening it is built anew by AgendaMenuItemsCreator for
/// the AppointmentViewModel its target shows, so the entries follow the appointment's current state.
/// </summary>
public class AppointmentMenuFlyout : MenuFlyout
{
    protected override void OnOpening(CancelEventArgs args)
    {
        if (Target?.DataContext is AppointmentViewModel appointment)
        {
            ItemsSource = ToMenuItems(IoC.GetService<AgendaMenuItemsCreator>().GetMenuItems(appointment));
            // The presenter made for an earlier opening keeps the items it got then.
            if (Popup.Child is MenuFlyoutPresenter presenter)
                presenter.ItemsSource = ItemsSource;
        }
        base.OnOpening(args);
    }

    /// <summary>
    /// Menu entries for MenuItemViewModels: a separator, a header without command, submenus for Items.
    /// </summary>
    public static IEnumerable<Control> ToMenuItems(IEnumerable<MenuItemViewModel> items) => items.Select(ToMenuItem).ToList();

    private static Control ToMenuItem(MenuItemViewModel item)
    {
        if (item is MenuItemSeparatorViewModel)
            return new Separator();
        var menuItem = new MenuItem { Header = item.Text, Command = item.Command, CommandParameter = item.CommandParameter };
        if (item.Items != null)
            menuItem.ItemsSource = ToMenuItems(item.Items);
        if (item is MenuItemHeaderViewModel)
        {
            menuItem.FontWeight = FontWeight.Bold;
            menuItem.IsHitTestVisible = false;
        }
        if (item.IsDestructive)
            menuItem.Foreground = Brushes.Red;
        return menuItem;
    }
}
