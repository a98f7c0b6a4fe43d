using System.Windows.Input;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// One entry of a context or flyout menu; an entry with Items opens a submenu.
/// </summary>
public class MenuItemViewModel
{
    public MenuItemViewModel(string text, ICommand? command = null)
    {
        Text = text;
        Command = command;
    }

    public string Text { get; }
    public ICommand? Command { get; }
    public object? CommandParameter { get; set; }
    public List<MenuItemViewModel>? Items { get; set; }
    public bool IsDestructive { get; set; }
}

/// <summary>
/// A title shown at the top of a menu, without a command.
/// </summary>
public class MenuItemHeaderViewModel : MenuItemViewModel
{
    public MenuItemHeaderViewModel(string text) : base(text)
    {
    }
}

public class MenuItemSeparatorViewModel : MenuItemViewModel
{
    public MenuItemSeparatorViewModel() : base(string.Empty)
    {
    }
}
