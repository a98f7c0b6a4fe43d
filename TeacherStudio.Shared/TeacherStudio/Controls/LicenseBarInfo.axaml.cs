/*
 * Binds the license bar to the licensing settings of the shared settings view model, runs their
 * license warning command when tapped, and hides the account text on a right-button press.
 */
using Avalonia.Controls;
using Avalonia.Input;
using DrateTo.TeacherStudio;

namespace TeacherStudio.Controls;

// Inside the namespace, so the alias is not taken for the namespace ViewModels of 010.
using ViewModels = DrateTo.TeacherStudio.ViewModels;

public partial class LicenseBarInfo : UserControl
{
	public LicenseBarInfo()
	{
		InitializeComponent();

		DataContext = IoC.GetService<ViewModels.SettingsViewModel>().LicensingSettings;
	}

	private ViewModels.LicensingSettingsViewModel LicenseSettings => this.DataContext as ViewModels.LicensingSettingsViewModel;

	private void TextBlock_Tapped(object? sender, TappedEventArgs e)
	{
		LicenseSettings.LicenseWarningCommand.Execute(null);
	}

	private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
	{
		// Only a right-button press acts; other buttons leave the text as is.
		if (e.GetCurrentPoint(this).Properties.IsRightButtonPressed)
		{
			// Nothing in this class makes the text visible again.
			LicenseAccountTextBlock.IsVisible = false;
		}
	}
}
