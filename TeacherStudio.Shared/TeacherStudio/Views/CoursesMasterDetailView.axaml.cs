using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Services;

namespace TeacherStudio.Views;

/// <summary>
/// The course list page (CoursesMasterDetailViewModel); it reloads when a course is added, changed
/// or deleted.
/// </summary>
public partial class CoursesMasterDetailView : UserControl, IPage
{
    CoursesMasterDetailViewModel Courses => (CoursesMasterDetailViewModel)DataContext!;

    public CoursesMasterDetailView()
    {
        InitializeComponent();
    }

    public async Task Init(object parameter)
    {
        DataContext = IoC.GetService<CoursesMasterDetailViewModel>();
        await Courses.LoadItems();
    }

    protected override void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // The view model is a singleton: what this page hooks up is undone in OnUnloaded.
        WeakReferenceMessenger.Default.Register<ReloadCourseMasterDetailMessage>(this, async (r, m) => await Courses.LoadItems());
        WeakReferenceMessenger.Default.Register<CourseChangedMessage>(this, async (r, m) => await Courses.LoadItems());
        Courses.PropertyChanged += Courses_OnPropertyChanged;
    }

    protected override void OnUnloaded(RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        WeakReferenceMessenger.Default.UnregisterAll(this);
        Courses.PropertyChanged -= Courses_OnPropertyChanged;
    }

    private void Courses_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(Courses.IsMultiSelectionActive))
            return;
        CourseList.SelectedItems?.Clear();
        CourseList.SelectionMode = Courses.IsMultiSelectionActive ? SelectionMode.Multiple | SelectionMode.Toggle : SelectionMode.Single;
    }

    // Opens the course page (Views.CourseView).
    private void ShowCourse_OnClick(object? sender, RoutedEventArgs e)
    {
        if (((Control)sender!).DataContext is CourseItemViewModel item)
            IoC.GetService<INavigationService>().NavigateToCourse(item.Course);
    }

    // While several courses can be selected, the list's selection is the view model's multiselection.
    private void CourseList_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (Courses.IsMultiSelectionActive)
        {
            Courses.AddItemsToMultiSelection(e.AddedItems.Cast<object>().ToList());
            Courses.RemoveItemsFromMultiSelection(e.RemovedItems.Cast<object>().ToList());
        }
    }
}
