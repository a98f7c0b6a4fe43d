using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Controls;
using TeacherStudio.Views;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The course tiles page: a hidden course is shown only while "Show archived courses" is on.
/// </summary>
[Collection("HOME")]
public class LegacyCoursesViewTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [AvaloniaFact]
    public async Task HiddenCourseShowsOnlyWhileTheToggleIsOn()
    {
        await _app.Start();
        await _app.Commands.AddCourse("Mathe 7b", "#ff8bc34a", GradingSystemEnum.Germany1To6);
        var chemistry = await _app.Commands.AddCourse("Chemie 9a", "#ff2196f3", GradingSystemEnum.Germany1To6);
        // The hidden course is the one the toggle must show and hide.
        await _app.Commands.HideCourse(chemistry.id);

        var courses = ActivatorUtilities.CreateInstance<CoursesViewModel>(_app.Provider);
        var page = new LegacyCoursesView { DataContext = courses };
        // The page is shown in a window so its template is applied and the toggle can be found.
        new Window { Content = page }.Show();
        var toggle = page.GetVisualDescendants().OfType<IconToggleButton>().Single();
        string[] Shown() => courses.Courses.Where(course => course.IsVisibleInUI).Select(course => course.Title).ToArray();

        Assert.True(toggle.IsVisible);
        // The toggle starts on, so the hidden course is listed at first.
        Assert.Equal(["Mathe 7b", "Chemie 9a"], Shown());
        toggle.IsChecked = false;
        // The list is read right after the change, so hiding has to take effect at once.
        Assert.Equal(["Mathe 7b"], Shown());
        toggle.IsChecked = true;
        Assert.Equal(["Mathe 7b", "Chemie 9a"], Shown());
    }
}
