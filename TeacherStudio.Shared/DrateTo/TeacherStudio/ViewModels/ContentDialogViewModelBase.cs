using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using System;
using System.Windows.Input;

namespace DrateTo.TeacherStudio.ViewModels;

/// <summary>
/// Base for dialog view models: only the primary button and its text are required; secondary and
/// tertiary buttons are absent unless overridden, and the close button defaults to Cancel.
/// </summary>
public abstract class ContentDialogViewModelBase : ObservableRecipient, IContentDialogViewModel
{
	private ICommand? _primaryButtonCommand;
	public abstract string PrimaryButtonText { get; }
	protected abstract void PrimaryButtonCommandExecute();

	public virtual string Title { get { return string.Empty; } }
    /// <summary>
    /// Returns the name of the view template.
    /// e.g. SaveErrorView
    /// The default is the name of the view model without the suffix "ViewModel" followed by "Template"
    /// </summary>
    /// <returns>Returns the name of the view template.
    /// e.g. SaveErrorView</returns>
	public virtual string DataTemplate { get { return this.GetType().Name.Replace("ViewModel", "Template"); } }

	public ICommand PrimaryButtonCommand
	{
		get
		{
			// The command is created once on first read and reused, so CanExecute refreshes reach
			// the same instance the dialog is bound to.
			return _primaryButtonCommand ?? (_primaryButtonCommand = new RelayCommand(PrimaryButtonCommandExecute, CanPrimaryButtonExecute));
		}
	}
	/// <summary>
	/// The cast holds because the getter only ever builds a RelayCommand, and PrimaryButtonCommand
	/// is not virtual.
	/// </summary>
	protected void PrimaryButtonRaiseCanExecuteChanged()
	{
		((RelayCommand)PrimaryButtonCommand).NotifyCanExecuteChanged();
	}

	/// <summary>
	/// Override together with calling RaisePrimaryButtonCanExecuteChanged when the inputs change;
	/// otherwise the button state stays stale.
	/// </summary>
	protected virtual bool CanPrimaryButtonExecute()
	{
		return true;
	}

	public virtual string SecondaryButtonText { get { return string.Empty; } }
	/// <summary>
	/// Null means the dialog shows no secondary button; same for the tertiary one below.
	/// </summary>
	public virtual ICommand? SecondaryButtonCommand { get { return null; } }

	public virtual string TertiaryButtonText { get { return string.Empty; } }
	public virtual ICommand? TertiaryButtonCommand { get { return null; } }

	public virtual string CloseButtonText { get { return Resources.Cancel; } }

	/// <summary>
	/// Close is the default so that Enter does not trigger the primary action unless a subclass
	/// opts in.
	/// </summary>
	public virtual ContentDialogButton DefaultButton { get { return ContentDialogButton.Close; } }

    /// <summary>
    /// Raise the can execute changed of the primary button to update the state of the button in the dialog.
    /// </summary>
    public void RaisePrimaryButtonCanExecuteChanged()
    {
        if (PrimaryButtonCommand is RelayCommand primaryButtonCommand)
        {
            primaryButtonCommand.NotifyCanExecuteChanged();
        }
    }

}
