/*
 * A course page: its navigation parameter gives a course id that selects the course view model,
 * and while the page is loaded it follows term-selection messages by navigating to the course for
 * the chosen term.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using System;
using System.Threading.Tasks;
using TeacherStudio.Controls;
using TeacherStudio.Extensions;
using TeacherStudio.Services;

namespace TeacherStudio.Views;
using Avalonia = global::Avalonia;

public partial class CourseView : UserControl, IPage
{
    CourseViewModel Course => this.DataContext as CourseViewModel;

    public CourseView()
    {
        InitializeComponent();
    }

    public async Task Init(object parameter)
    {
        // Only the text before the first "___" is used, so "12___x" gives course id 12; a null
        // parameter or non-numeric text throws.
        var parts = parameter.ToString().Split("___");
        var courseId = System.Convert.ToInt32(parts[0]);
        this.DataContext = IoC.GetService<IRequestScopeFactory>().CreateCourse(courseId);
    }

    public async Task Reinit()
    {
        await this.StudentsInCourseView.ReloadDataContext(true);
    }

    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Registration is keyed to this instance and undone in OnUnloaded, so each load and unload
        // pair leaves at most one handler.
        WeakReferenceMessenger.Default.Register<SelectCourseTermMessage>(this, (r, m) => SelectTermMessageMessageReceived(m));
    }

    private void SelectTermMessageMessageReceived(SelectCourseTermMessage msg)
    {
        IoC.GetService<INavigationService>().NavigateToCourse(msg.NewTerm, null, true);
    }

    protected override void OnUnloaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnUnloaded(e);
        // Removes every message registration this view holds.
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }
}
