using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using DrateTo.ServiceInterfaces;
using TeacherStudio.Controls;
using TeacherStudio.Services;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(TeacherStudio.Tests.HeadlessApp))]

namespace TeacherStudio.Tests;

public class HeadlessApp : Application
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<HeadlessApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}

/// <summary>
/// The shell's dialog host as the main view hands it to the dialog service: dialogs stack, only
/// the top one takes input, and the backdrop stays until the last one closes.
/// </summary>
public class DialogTests
{
    [AvaloniaFact]
    public async Task NestedDialogsCloseTopFirstAndTheBackdropGoesWithTheLast()
    {
        var host = new Panel();
        var backdrop = new Border { IsVisible = false };
        var window = new Border { IsVisible = false };
        var service = new AvaloniaDialogService(null, null, null);
        service.Init(host, backdrop, window);

        var outer = service.ShowConfirmationDialog("Delete?", "The course goes.", "Yes", "No");
        var inner = service.ShowConfirmationDialog("Really?", "It can't be undone.", "Yes", "No");

        Assert.Equal(2, host.Children.Count);
        Assert.False(host.Children[0].IsEnabled);
        Assert.True(backdrop.IsVisible && window.IsVisible);

        // The top dialog's primary button closes it alone.
        var top = (AvaloniaContentDialog)host.Children[1];
        top.FindControl<Button>("PrimaryButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.Equal(DialogResult.Primary, await inner);
        Assert.Single(host.Children);
        Assert.True(host.Children[0].IsEnabled);
        Assert.True(backdrop.IsVisible);

        service.Cancel();
        Assert.Equal(DialogResult.Cancel, await outer);
        Assert.Empty(host.Children);
        Assert.False(backdrop.IsVisible || window.IsVisible);
        Assert.False(service.IsDialogOpen());
    }
}
