using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using DrateTo.TeacherStudio.ViewModels.Messages;

namespace TeacherStudio.Views;

/// <summary>
/// The grading tree (GradingTreeViewModel); it reads the tree anew when a sub-category is added.
/// </summary>
public partial class GradingTreeView : UserControl
{
    private Flyout _createGradingCriteriaFlyout;

    public GradingTreeView()
    {
        InitializeComponent();
    }

    private void CreateGradingCriteriaFlyout_Opening(object? sender, EventArgs e)
    {
        _createGradingCriteriaFlyout = (Flyout)sender!;
        var parent = (GradingCategoryViewModel)_createGradingCriteriaFlyout.Target!.DataContext!;
        var child = IoC.GetService<AddChildGradingCategoryViewModel>();
        child.Init(parent.GradingCriteria, parent.Course, parent.Tree, parent, null, null);
        ((Control)_createGradingCriteriaFlyout.Content!).DataContext = child;
    }

    private void ChildGradingCategoryAdded(EditGradingCategoryViewModel category)
    {
        if (DataContext is GradingTreeViewModel tree)
        {
            tree.Init(category.Course, false);
            Categories.ItemsSource = tree.AllGradingCategoriesFlat;
        }
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        WeakReferenceMessenger.Default.Register<EditGradingCategoryViewModel, string>(this, MessengerTokens.ChildGradingCategoryAdded, (r, m) => ChildGradingCategoryAdded(m));
        WeakReferenceMessenger.Default.Register<CloseFlyoutMessage, string>(this, MessengerTokens.CloseFlyout, (r, m) => _createGradingCriteriaFlyout?.Hide());
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
