using Avalonia.Controls;
using Avalonia.Input;
using DrateTo.TeacherStudio;
using ViewModels = DrateTo.TeacherStudio.ViewModels;

namespace TeacherStudio.Controls;

public partial class LicenseBarInfo : UserControl
{
	public LicenseBarInfo()
	{
		InitializeComponent();

		// Set here, not inherited, so the bindings reach licensing settings in any host.
		DataContext = IoC.GetService<ViewModels.SettingsViewModel>().LicensingSettings;
	}

	private ViewModels.LicensingSettingsViewModel LicenseSettings => this.DataContext as ViewModels.LicensingSettingsViewModel;

	private void TextBlock_Tapped(object? sender, TappedEventArgs e)
	{
		LicenseSettings.LicenseWarningCommand.Execute(null);
	}

	private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
	{
		if (e.GetCurrentPoint(this).Properties.IsRightButtonPressed)
		{
			// Nothing here shows it again, so the name stays hidden while this control lives.
			LicenseAccountTextBlock.IsVisible = false;
		}
	}
}
