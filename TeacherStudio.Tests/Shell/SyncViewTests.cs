using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using CommunityToolkit.Mvvm.Input;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Views;
using Xunit;

namespace TeacherStudio.Tests;

/// <summary>
/// The sync tab of the settings page: its backup button stays off until a password is typed, and
/// then writes the encrypted backup file.
/// </summary>
[Collection("HOME")]
public class SyncViewTests : IDisposable
{
    readonly DataLayerServices _app = new();

    public void Dispose() => _app.Dispose();

    [AvaloniaFact]
    public async Task BackupButtonWritesTheBackupOnceAPasswordIsTyped()
    {
        await _app.Start();
        var view = new SyncView();
        new Window { DataContext = _app.Get<SettingsViewModel>(), Content = view }.Show();
        var backup = (AsyncRelayCommand)view.GetLogicalDescendants().OfType<Button>().First().Command;
        Assert.False(backup.CanExecute(null));

        view.GetLogicalDescendants().OfType<TextBox>().Single().Text = "geheim";
        Assert.True(backup.CanExecute(null));
        await backup.ExecuteAsync(null);

        Assert.Single(Directory.GetFiles(_app.Storage.Path, "*_manual.teacherstudio"));
    }
}
