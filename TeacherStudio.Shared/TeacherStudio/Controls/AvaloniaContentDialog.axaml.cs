using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using CommunityToolkit.Mvvm.Input;
using TeacherStudio.Services;

namespace TeacherStudio.Controls;
using Avalonia = global::Avalonia;

/// <summary>
/// Represents a control that provides a content dialog interface.
/// </summary>
public partial class AvaloniaContentDialog : UserControl
{
    /// <summary>
    /// Dialog result event handler.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Dialog result event arguments.</param>
    public delegate void DialogResultEventHandler(object sender, DrateTo.ServiceInterfaces.DialogResultEventArgs e);

    /// <summary>
    /// Initializes a new instance of the <see cref="AvaloniaContentDialog"/> class.
    /// </summary>
    public AvaloniaContentDialog()
    {
        // Loads the markup, which wires each button's Click, KeyUp and KeyDown events to the
        // private handlers below by name. Renaming a handler needs the same change in the markup.
        InitializeComponent();
    } // AvaloniaContentDialog construction

    /// <summary>
    /// Handles the loading of the control. Clears the focus after a short delay.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // Fire-and-forget: loading completes before focus is cleared, roughly 100 ms later.
        FocusSomething();
    } // OnLoaded()

    /// <summary>
    /// Clears the focus of the top level after a short delay, so that no control
    /// of the dialog is focused when it is displayed.
    /// </summary>
    private async void FocusSomething()
    {
        // The wait lets OnLoaded return before focus is cleared. Because the method is async void,
        // an exception after this await is not seen by OnLoaded; it surfaces on the UI dispatcher.
        await Task.Delay(100);
        // The top level is looked up only after the wait because the control may have been
        // detached in the meantime. It is then null and nothing is cleared.
        var topLevel = TopLevel.GetTopLevel(this);
        topLevel?.FocusManager!.ClearFocus();
    } // FocusSomething()

    /// <summary>
    /// Event generated when one of the buttons is clicked.
    /// </summary>
    public event DialogResultEventHandler? ButtonClicked;

    /// <summary>
    /// At runtime the default is null, so a button with no assigned command only raises
    /// ButtonClicked. The designer gets a no-op RelayCommand instead. When a command is set, a
    /// click both raises ButtonClicked and runs the command.
    /// </summary>
    public static readonly StyledProperty<ICommand> PrimaryButtonCommandProperty = AvaloniaProperty.Register<AvaloniaContentDialog, ICommand>(nameof(PrimaryButtonCommand), DefaultCommand);

    /// <summary>
    /// The primary command to execute when the dialog is confirmed.
    /// </summary>
    public ICommand PrimaryButtonCommand { get => GetValue(PrimaryButtonCommandProperty); set { SetValue(PrimaryButtonCommandProperty, value); } }

    /// <summary>
    /// The empty-string default hides the button at runtime through the IsNotNullOrEmpty converter
    /// in the markup. In the designer it is "Default", so all three buttons show in the preview.
    /// </summary>
    public static readonly StyledProperty<string> PrimaryButtonCommandTextProperty = AvaloniaProperty.Register<AvaloniaContentDialog, string>(nameof(PrimaryButtonCommandText), DefaultText);

    /// <summary>
    /// The text to display on the primary button.
    /// </summary>
    public string PrimaryButtonCommandText { get => GetValue(PrimaryButtonCommandTextProperty); set { SetValue(PrimaryButtonCommandTextProperty, value); } }

    public static readonly StyledProperty<ICommand> SecondaryButtonCommandProperty = AvaloniaProperty.Register<AvaloniaContentDialog, ICommand>(nameof(SecondaryButtonCommand), DefaultCommand);

    /// <summary>
    /// The secondary command to execute in another situation, such as a cancelation of the dialog.
    /// </summary>
    public ICommand SecondaryButtonCommand { get => GetValue(SecondaryButtonCommandProperty); set { SetValue(SecondaryButtonCommandProperty, value); } }

    public static readonly StyledProperty<ICommand> TertiaryButtonCommandProperty = AvaloniaProperty.Register<AvaloniaContentDialog, ICommand>(nameof(TertiaryButtonCommand), DefaultCommand);

    /// <summary>
    /// The tertiary command to execute in another situation, such as for special cases, or deleting one of multiple options.
    /// </summary>
    public ICommand TertiaryButtonCommand { get => GetValue(TertiaryButtonCommandProperty); set { SetValue(TertiaryButtonCommandProperty, value); } }

    public static readonly StyledProperty<string> SecondaryButtonCommandTextProperty = AvaloniaProperty.Register<AvaloniaContentDialog, string>(nameof(SecondaryButtonCommandText), DefaultText);

    /// <summary>
    /// The text to display on the secondary button.
    /// </summary>
    public string SecondaryButtonCommandText { get => GetValue(SecondaryButtonCommandTextProperty); set { SetValue(SecondaryButtonCommandTextProperty, value); } }

    public static readonly StyledProperty<string> TertiaryButtonCommandTextProperty = AvaloniaProperty.Register<AvaloniaContentDialog, string>(nameof(TertiaryButtonCommandText), DefaultText);

    /// <summary>
    /// The text to display on the tertiary button.
    /// </summary>
    public string TertiaryButtonCommandText { get => GetValue(TertiaryButtonCommandTextProperty); set { SetValue(TertiaryButtonCommandTextProperty, value); } }

    /// <summary>
    /// Defaults to "Default" in the designer and to an empty string at runtime. An empty title
    /// still takes its row, unlike the description, which collapses.
    /// </summary>
    public static StyledProperty<string> DisplayTitleProperty = AvaloniaProperty.Register<AvaloniaContentDialog, string>(nameof(DisplayTitle), DefaultText);

    /// <summary>
    /// The title to display at the top of the dialog.
    /// </summary>
    public string DisplayTitle { get => GetValue(DisplayTitleProperty); set { SetValue(DisplayTitleProperty, value); } }

    /// <summary>
    /// This defaults to string.Empty even in the designer, unlike the title and button texts, so
    /// the description area stays hidden in the design preview.
    /// </summary>
    public static StyledProperty<string> DescriptionProperty = AvaloniaProperty.Register<AvaloniaContentDialog, string>(nameof(Description), string.Empty);

    /// <summary>
    /// A textual description containing additional information for the user.
    /// </summary>
    public string Description { get => GetValue(DescriptionProperty); set { SetValue(DescriptionProperty, value); } }

    /// <summary>
    /// If true, the dialog will not close when the primary button is clicked.
    /// </summary>
    public bool StayOpenOnPrimaryCommand { get; set; }

    /// <summary>
    /// The underlying logical Dialog instance.
    /// </summary>
    public Dialog? Dialog { get; set; }

    /// <summary>
    /// Gets a default text value based on whether the control is in design mode.
    /// </summary>
    public static String? DefaultText => Design.IsDesignMode ? "Default" : string.Empty;

    /// <summary>
    /// Gets a default command instance for various button commands.
    /// </summary>
    public static ICommand? DefaultCommand => Design.IsDesignMode ? new RelayCommand(() => { }) : null;

    /// <summary>
    /// Executes the primary action associated with the dialog. 
    /// Raises the ButtonClicked event with a DialogResult.Primary.
    /// </summary>
    private void ClickPrimary()
    {
        // With no subscribers a click reports no result; any bound command still runs through the
        // button itself.
        if (ButtonClicked != null)
        {
            ButtonClicked?.Invoke(this, new DrateTo.ServiceInterfaces.DialogResultEventArgs(DrateTo.ServiceInterfaces.DialogResult.Primary));
        }
    } // ClickPrimary()

    /// <summary>
    /// Executes the secondary action associated with the dialog.
    /// </summary>
    private void ClickSecondary()
    {
        if (ButtonClicked != null)
        {
            ButtonClicked(this, new DrateTo.ServiceInterfaces.DialogResultEventArgs(DrateTo.ServiceInterfaces.DialogResult.Secondary));
        }
    } // ClickSecondary()

    /// <summary>
    /// Executes the tertiary action associated with the dialog.
    /// Raises the ButtonClicked event with DialogResult.Tertiary.
    /// </summary>
    private void ClickTertiary()
    {
        if (ButtonClicked != null)
        {
            ButtonClicked(this, new DrateTo.ServiceInterfaces.DialogResultEventArgs(DrateTo.ServiceInterfaces.DialogResult.Tertiary));
        }
    } // ClickTertiary()

    /// <summary>
    /// Determines whether the specified key is a confirmation key.
    /// </summary>
    /// <param name="key">The key to check.</param>
    /// <returns>True if the key is Space or Enter; otherwise, false.</returns>
    private bool IsConfirmKey(Key key) => key == Key.Space || key == Key.Enter;

    /// <summary>
    /// Handles the primary button key event. Activates the primary action if the key is a confirmation key.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Key event arguments.</param>
    private void PrimaryButton_OnKeyUp(object? sender, KeyEventArgs e)
    {
        // Enter and Space only count while the button is visible, so a button hidden by an empty
        // label ignores them even if it still has focus.
        if (IsConfirmKey(e.Key) && (sender as Button)?.IsVisible == true)
        {
            ClickPrimary();
        }
    } // PrimaryButton_OnKeyUp()

    /// <summary>
    /// Handles the secondary button key event. Activates the secondary action if the key is a confirmation key.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Key event arguments.</param>
    private void SecondaryButton_OnKeyUp(object? sender, KeyEventArgs e)
    {
        if (IsConfirmKey(e.Key) && (sender as Button)?.IsVisible == true)
        {
            ClickSecondary();
        }
    } // SecondaryButton_OnKeyUp()

    /// <summary>
    /// Handles the tertiary button key event. Activates the tertiary action if the key is a confirmation key.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Key event arguments.</param>
    private void TertiaryButton_OnKeyUp(object? sender, KeyEventArgs e)
    {
        if (IsConfirmKey(e.Key) && (sender as Button)?.IsVisible == true)
        {
            ClickTertiary();
        }
    } // TertiaryButton_OnKeyUp()

    /// <summary>
    /// Handles the secondary button's click event. Raises the secondary action.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Event args.</param>
    private void SecondaryButton_OnClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Called for mouse and touch clicks; Enter and Space go through SecondaryButton_OnKeyUp
        // instead.
        ClickSecondary();
    } // SecondaryButton_OnClick()

    /// <summary>
    /// Handles the tertiary button's click event. Raises the tertiary action.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Event args.</param>
    private void TertiaryButton_OnClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        ClickTertiary();
    } // TertiaryButton_OnClick()

    /// <summary>
    /// Handles the primary button's click event. Raises the primary action.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">Event args.</param>
    private void PrimaryButton_OnClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        ClickPrimary();
    } // PrimaryButton_OnClick()
} // class AvaloniaContentDialog
