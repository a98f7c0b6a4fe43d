using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

/// <summary>
/// The grading keys (GradingKeysViewModel); the list reloads when a key is added, changed or deleted.
/// </summary>
public partial class GradingKeysView : UserControl
{
    public GradingKeysView()
    {
        InitializeComponent();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        WeakReferenceMessenger.Default.Register<GradingKeysChangedMessage>(this, (r, m) => (DataContext as GradingKeysViewModel)?.UpdateGradingKeys());
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
