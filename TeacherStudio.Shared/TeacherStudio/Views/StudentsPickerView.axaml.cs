using Avalonia.Controls;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class StudentsPickerView : UserControl
{
    public StudentsPickerView()
    {
        InitializeComponent();
    }

    private void Modes_SelectionChanged(object? sender, SelectionChangedEventArgs e) => SetImportMode();

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        SetImportMode();
    }

    /// <summary>
    /// Both the tab change and the DataContext change call this, since either can come first. The
    /// selected tab's Tag names the import mode.
    /// </summary>
    private void SetImportMode()
    {
        if (DataContext is StudentsPickerViewModel picker && Modes.SelectedItem is TabItem tab)
        {
            picker.ImportMode = (string?)tab.Tag;
        }
    }
}
