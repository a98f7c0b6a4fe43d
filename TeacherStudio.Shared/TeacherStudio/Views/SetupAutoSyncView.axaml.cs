using Avalonia.Controls;
using Avalonia.Interactivity;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class SetupAutoSyncView : UserControl
{
    public SetupAutoSyncView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each database button's DataContext is its database view model. The casts throw if the
    /// bindings give anything else.
    /// </summary>
    private void Database_OnClick(object? sender, RoutedEventArgs e)
        => ((SetupAutoSyncViewModel)DataContext!).SelectDatabase((SetupAutoSyncDatabaseViewModel)((Control)sender!).DataContext!);

    // The new database's name decides whether Finish is enabled.
    private void Name_OnTextChanged(object? sender, TextChangedEventArgs e)
        => (DataContext as SetupAutoSyncViewModel)?.RaisePrimaryButtonCanExecuteChanged();
}
