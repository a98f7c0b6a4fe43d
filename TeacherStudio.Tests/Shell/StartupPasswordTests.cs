using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using TeacherStudio.Controls;
using TeacherStudio.Services;
using TeacherStudio.Views;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// Settings → Options: the startup password set there is asked for at the next start until it
/// matches, and the reset address turns it off; the other options are kept over a restart.
/// </summary>
[Collection("HOME")]
public class StartupPasswordTests : IDisposable
{
    readonly DataLayerServices _app = new();
    readonly Panel _host = new();

    public void Dispose() => _app.Dispose();

    AvaloniaDialogService Dialogs()
    {
        new Window { Content = _host }.Show();
        var dialogs = new AvaloniaDialogService(null, null, null);
        dialogs.Init(_host, new Border(), new Border());
        return dialogs;
    }

    // Types into the top dialog's box and presses its primary button.
    void Answer(string box, string password)
    {
        // Pending UI jobs run first so the dialog has been added, and again afterwards so the
        // click's handlers finish before the caller asserts.
        Dispatcher.UIThread.RunJobs();
        var dialog = (AvaloniaContentDialog)_host.Children.Last();
        dialog.GetLogicalDescendants().OfType<TextBox>().Single(textBox => textBox.Name == box).Text = password;
        dialog.FindControl<Button>("PrimaryButton").RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public async Task ThePasswordIsAskedForAtTheNextStartUntilItMatches()
    {
        await _app.Start();
        var dialogs = Dialogs();
        // Turning the option on opens the new-password dialog; the same service fills both dialog
        // roles.
        ActivatorUtilities.CreateInstance<OptionsSettingsViewModel>(_app.Provider, dialogs, dialogs).ProtectStartup = true;
        Answer("NewPasswordBox", "geheim");

        // Starting again reads the stored settings back, as the next app start would.
        await _app.Start();
        // Not awaited yet: the task stays pending while the dialog is open and completes only
        // after the matching password.
        var unlocked = ActivatorUtilities.CreateInstance<CheckLoginPasswordViewModel>(_app.Provider, dialogs).CheckLoginPassword();
        Answer("PasswordBox", "falsch");
        Assert.False(unlocked.IsCompleted);
        // The wrong try records exactly one message, title and text joined by a colon.
        Assert.Equal([Resources.WrongPasswordTitle + ": " + Resources.WrongPasswordMessage], ((MacStandIns)_app.Get<IMessageBoxService>()).Messages);
        Answer("PasswordBox", "geheim");
        await unlocked;

        // The reset address goes through the app's activation handler; a No reply keeps protection
        // on, a Yes reply turns it off.
        var reset = new ProtocolActivatedEventArgs(new Uri("teacherstudio://app/resetstartuppassword"));
        var messages = (MacStandIns)_app.Get<IMessageBoxService>();
        messages.Reply = MessagingResult.No;
        App.ActivatableApplicationLifetimeOnActivated(null, reset);
        Assert.True(_app.Get<ITeacherStudioSettingsService>().ProtectStartup);
        messages.Reply = MessagingResult.Yes;
        App.ActivatableApplicationLifetimeOnActivated(null, reset);
        await _app.Start();
        // With protection off the check completes at once and opens no dialog, leaving the host
        // empty.
        Assert.True(ActivatorUtilities.CreateInstance<CheckLoginPasswordViewModel>(_app.Provider, dialogs).CheckLoginPassword().IsCompleted);
        Assert.Empty(_host.Children);
    }

    [AvaloniaFact]
    public async Task AWrongOldPasswordLeavesTheProtectionOff()
    {
        await _app.Start();
        var dialogs = Dialogs();
        var options = ActivatorUtilities.CreateInstance<OptionsSettingsViewModel>(_app.Provider, dialogs, dialogs);
        options.ProtectStartup = true;
        Answer("NewPasswordBox", "geheim");
        // Off and then on again, so the dialog now also asks for the old password.
        options.ProtectStartup = false;

        options.ProtectStartup = true;
        Dispatcher.UIThread.RunJobs();
        // The old password box is filled here; Answer then fills the new one and confirms.
        _host.Children.Last().GetLogicalDescendants().OfType<TextBox>().Single(textBox => textBox.Name == "OldPasswordBox").Text = "falsch";
        Answer("NewPasswordBox", "neu");

        // The wrong old password rejects the change, so the option falls back to off and the
        // wrong-password message is recorded.
        Assert.False(options.ProtectStartup);
        Assert.Equal([Resources.WrongPasswordTitle + ": " + Resources.WrongPasswordMessage], ((MacStandIns)_app.Get<IMessageBoxService>()).Messages);
    }

    [AvaloniaFact]
    public async Task TheOptionsAreKeptOverARestart()
    {
        await _app.Start();
        // Values go in through the view's named controls, so the bindings carry them to the
        // options view model.
        var view = new OptionsView { DataContext = _app.Get<SettingsViewModel>().OptionsSettings };
        view.FindControl<Slider>("WorkStartHourSlider").Value = 8;
        view.FindControl<Slider>("WorkEndHourSlider").Value = 17;
        // Index 3 of the scaling box and index 2 of the avatar box both read back as the large
        // size, and index 1 of the layout box as vertical.
        view.FindControl<ComboBox>("ScalingBox").SelectedIndex = 3;
        view.FindControl<ComboBox>("AvatarScalingBox").SelectedIndex = 2;
        view.FindControl<ComboBox>("SeatingPlanLayoutBox").SelectedIndex = 1;

        await _app.Start();
        // A fresh view after the restart shows only what was stored.
        view = new OptionsView { DataContext = _app.Get<SettingsViewModel>().OptionsSettings };
        Assert.Equal(8, view.FindControl<Slider>("WorkStartHourSlider").Value);
        Assert.Equal(17, view.FindControl<Slider>("WorkEndHourSlider").Value);
        Assert.Equal(Resources.OptionsSettingsFontSizeLarge, ((UiScalingViewModel)view.FindControl<ComboBox>("ScalingBox").SelectedItem).Text);
        Assert.Equal(Resources.OptionsSettingsFontSizeLarge, ((UiScalingViewModel)view.FindControl<ComboBox>("AvatarScalingBox").SelectedItem).Text);
        Assert.Equal(SeatingPlanLayout.Vertical, view.FindControl<ComboBox>("SeatingPlanLayoutBox").SelectedItem);
    }
}
