using System.ComponentModel;
using Avalonia.Controls;
using DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Views;

public partial class OptionsView : UserControl
{
    private OptionsSettingsViewModel? _options;

    public OptionsView()
    {
        InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (_options != null) _options.PropertyChanged -= Options_OnPropertyChanged;
        _options = DataContext as OptionsSettingsViewModel;
        if (_options != null) _options.PropertyChanged += Options_OnPropertyChanged;
    }

    // ProtectStartup turns itself back off while and after a cancelled password dialog; the binding
    // doesn't pass that on to a switch the user just turned on, so the switch reads it here.
    private void Options_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(OptionsSettingsViewModel.ProtectStartup))
        {
            ProtectStartupSwitch.SetCurrentValue(ToggleSwitch.IsCheckedProperty, _options!.ProtectStartup);
        }
    }
}
