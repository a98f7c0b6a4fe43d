using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Controls;

namespace TeacherStudio.Services;
using Avalonia = global::Avalonia;

/// <summary>
/// Avalonia implementation of the IContentDialogService interface.
/// Shows Content Dialogs in Avalonia.
/// </summary>
public class AvaloniaDialogService : IContentDialogService
{
    private IDispatcherService _dispatcherService;
    private IPlatformService _platformService;
    private ITeacherStudioSettingsService _settingsService;

    private Panel? _dialogHost;
    private Border? _dialogBackdrop;
    private Border? _dialogWindow;

    /// <summary>
    /// Holds one Dialog per open content dialog. The top entry belongs to the dialog added last to
    /// _dialogHost.
    /// </summary>
    private Stack<Dialog> _dialogs = new Stack<Dialog>();

    public void ActivateFocusHandling()
    {
    }

    public AvaloniaDialogService(IDispatcherService dispatcherService, IPlatformService platformService, ITeacherStudioSettingsService settingsService)
    {
        _dispatcherService = dispatcherService;
        _platformService = platformService;
        _settingsService = settingsService;
    }

    /// <summary>
    /// Initialize the ContentDialogService with a dialog host, a backdrop and a dialog window.
    /// </summary>
    /// <param name="dialogHost">The panel the dialogs are added to</param>
    /// <param name="dialogBackdrop">The backdrop shown behind the dialogs</param>
    /// <param name="dialogWindow">The window border shown while dialogs are open</param>
    public void Init(object dialogHost, object dialogBackdrop, object dialogWindow)
    {
        // The as-casts give null for arguments of the wrong type. Init must receive a Panel and
        // two Borders before any dialog is shown, because ShowAsync dereferences all three.
        _dialogHost = dialogHost as Panel;
        _dialogBackdrop = dialogBackdrop as Border;
        _dialogWindow = dialogWindow as Border;
    }

    /// <summary>Confirm the topmost dialog in the dialog stack.</summary>
    public void Confirm()
    {
        // Peek throws InvalidOperationException on an empty stack. This makes Confirm a no-op when
        // no dialog is open.
        try
        {
            _dialogs.Peek().Finish(DialogResult.Primary);
        }
        catch (InvalidOperationException)
        {
            // _dialogs was empty
        }
    }

    /// <summary>Cancel the topmost dialog in the dialog stack.</summary>
    public void Cancel(bool force = false)
    {
        try
        {
            // As with Confirm, Cancel is a no-op with no open dialog. force is passed unchanged to
            // the topmost Dialog.
            _dialogs.Peek().Cancel(force);
        }
        catch (InvalidOperationException)
        {
            // _dialogs was empty
        }
    }

    public void DeactivateFocusHandling()
    {
    }

    public bool IsDialogOpen()
    {
        return _dialogs.Count > 0;
    }

    /// <summary>
    /// Show a ContentDialog.
    /// </summary>
    /// <param name="title">The title of the dialog</param>
    /// <param name="template">The name of the template shown as content</param>
    /// <param name="primaryButtonText">The text of the primary button</param>
    /// <param name="primaryButtonCommand">The command of the primary button</param>
    /// <returns>The result of the dialog.</returns>
    public async Task<DialogResult> ShowAsync(object dataContext, string title, string template, string primaryButtonText, ICommand primaryButtonCommand, bool preventClosingOnBackPressed = false)
    {
        // A single-button dialog: the secondary button gets empty text and no command.
        return await ShowAsync(dataContext, title, template, primaryButtonText, primaryButtonCommand, string.Empty, null!, preventClosingOnBackPressed: preventClosingOnBackPressed);
    }

    private AvaloniaContentDialog CreateContentDialog(object dataContext, string title, string template, string primaryButtonText, ICommand primaryButtonCommand, string secondaryButtonText, ICommand secondaryButtonCommand, object primaryButtonCommandParameter = null!, ICommand tertiaryButtonCommand = null!, string tertiaryButtonText = "", bool stayOpenOnPrimaryCommand = false)
    {
        AvaloniaContentDialog contentDialog = new AvaloniaContentDialog();
        contentDialog.StayOpenOnPrimaryCommand = stayOpenOnPrimaryCommand;
        contentDialog.ButtonClicked += ContentDialog_ButtonClicked;
        contentDialog.SetValue(Control.DataContextProperty, dataContext);
        contentDialog.SetValue(AvaloniaContentDialog.DisplayTitleProperty, title);
        contentDialog.SetValue(AvaloniaContentDialog.PrimaryButtonCommandProperty, primaryButtonCommand);
        contentDialog.SetValue(AvaloniaContentDialog.PrimaryButtonCommandTextProperty, primaryButtonText);
        contentDialog.SetValue(AvaloniaContentDialog.SecondaryButtonCommandProperty, secondaryButtonCommand);
        contentDialog.SetValue(AvaloniaContentDialog.SecondaryButtonCommandTextProperty, secondaryButtonText);
        contentDialog.SetValue(AvaloniaContentDialog.TertiaryButtonCommandProperty, tertiaryButtonCommand);
        contentDialog.SetValue(AvaloniaContentDialog.TertiaryButtonCommandTextProperty, tertiaryButtonText);

        // An empty or null template adds no content. The ready-made dialogs below rely on this and
        // fill ContentGrid themselves.
        if (string.IsNullOrEmpty(template) == false)
        {
            // MyDialogControl and MyDialogControlView are the same and both are okay
            // Controls can also be used directly, Views can also be combined with data templates indirectly
            string controlName = template.Replace("DataTemplate", "Control").Replace("Template", "Control");
            // Type.GetType with a name that has no assembly qualifier searches only the calling
            // assembly and the core library. So the control or view must live in this assembly
            // under exactly this namespace.
            Type controlType = Type.GetType("TeacherStudio.Controls." + controlName)!;
            if (controlType == null)
            {
                string viewName = template.Replace("DataTemplate", "View").Replace("Template", "View");
                controlType = Type.GetType("TeacherStudio.Views." + viewName)!;
            }
            // The type must have a public parameterless constructor and derive from UserControl.
            UserControl templateContent = (Activator.CreateInstance(controlType) as UserControl)!;
            contentDialog.ContentGrid.Children.Add(templateContent);
        }
        return contentDialog;
    }

    public async Task<DialogResult> ShowAsync(object dataContext, string title, string template, string primaryButtonText, ICommand primaryButtonCommand, string secondaryButtonText, ICommand secondaryButtonCommand, object primaryButtonCommandParameter = null!, ICommand tertiaryButtonCommand = null!, string tertiaryButtonText = "", bool stayOpenOnPrimaryCommand = false, bool preventClosingOnBackPressed = false, double? maxWidth = null)
    {
        AvaloniaContentDialog contentDialog = CreateContentDialog(dataContext, title, template, primaryButtonText, primaryButtonCommand, secondaryButtonText, secondaryButtonCommand, primaryButtonCommandParameter, tertiaryButtonCommand, tertiaryButtonText, stayOpenOnPrimaryCommand);
        return await ShowAsync(contentDialog, preventClosingOnBackPressed);
    }

    private async Task<DialogResult> ShowAsync(AvaloniaContentDialog contentDialog, bool preventClosingOnBackPressed = false)
    {
        // Disable the current top child before the new dialog is added. Only the newest dialog
        // takes input, and the ones beneath stay visible but inert.
        var topmostElement = _dialogHost!.Children.LastOrDefault();
        if (topmostElement != null)
        {
            // Disable the dialog underneath
            topmostElement.IsEnabled = false;
        }

        WeakReferenceMessenger.Default.Send(new DialogsVisibleMessage(true));

        _dialogHost!.Children.Add(contentDialog);
        _dialogBackdrop!.IsVisible = true;
        _dialogWindow!.IsVisible = true;

        // The back-press setting is kept on the Dialog, not on the control.
        Dialog dialog = new Dialog(preventClosingOnBackPressed);
        _dialogs.Push(dialog);
        // Links the control to its Dialog so the button handler can finish the right one.
        contentDialog.Dialog = dialog;
        // Completes only when Finish or Cancel is called on this Dialog. That happens through a
        // button click (ContentDialog_ButtonClicked) or through Confirm/Cancel on this service
        // while it is topmost.
        var result = await dialog.Show();

        // Remove this dialog before looking up the new top child. Otherwise LastOrDefault would
        // return this dialog again and the one beneath would stay disabled.
        _dialogHost.Children.Remove(contentDialog);

        // Sent after removal so the flag reflects what is left. Nested dialogs send true as long
        // as any remain, and false only when the last one closes.
        WeakReferenceMessenger.Default.Send(new DialogsVisibleMessage(_dialogHost.Children.Any()));

        topmostElement = _dialogHost.Children.LastOrDefault();
        if (topmostElement != null)
        {
            // Enable the dialog underneath
            topmostElement.IsEnabled = true;
        }

        // Unsubscribe so the service's handler no longer holds on to a dialog that has closed.
        contentDialog.ButtonClicked -= ContentDialog_ButtonClicked;
        // Pop only after the await returns. While this dialog is open, Confirm and Cancel reach it
        // through Peek. A dialog opened on top of it is pushed later and popped first, so the
        // stack order matches the order of the host's children.
        _dialogs.Pop();
        // Backdrop and window border stay visible while any dialog remains on the stack. They hide
        // only when the outermost dialog has closed.
        _dialogBackdrop.IsVisible = _dialogs.Count > 0;
        _dialogWindow.IsVisible = _dialogs.Count > 0;
        return result;
    }

    public async Task<DialogResult> ShowAsync(IContentDialogViewModel contentDialogViewModel)
    {
        return await ShowAsync(contentDialogViewModel, contentDialogViewModel.Title, contentDialogViewModel.DataTemplate, contentDialogViewModel.PrimaryButtonText, contentDialogViewModel.PrimaryButtonCommand, contentDialogViewModel.SecondaryButtonText, contentDialogViewModel.SecondaryButtonCommand, null!, contentDialogViewModel.TertiaryButtonCommand, contentDialogViewModel.TertiaryButtonText);
    }

    public async Task Suspend()
    {

    }

    private void ContentDialog_ButtonClicked(object? sender, DialogResultEventArgs e)
    {
        AvaloniaContentDialog? contentDialog = sender as AvaloniaContentDialog;

        if (contentDialog != null)
        {
            // A Primary click on a dialog with StayOpenOnPrimaryCommand leaves it open, so the
            // primary command can run repeatedly. Every other result always closes the dialog.
            if (e.DialogResult != DialogResult.Primary || contentDialog.StayOpenOnPrimaryCommand == false)
            {
                contentDialog.Dialog.Finish(e.DialogResult);
            }
        }
    }

    /// <summary>
    /// Show an input text dialog with an optional initial text.
    /// </summary>
    /// <param name="title">The title of the dialog</param>
    /// <param name="watermark">The watermark of the text input</param>
    /// <param name="submitText">Text of the submit/confirm button</param>
    /// <param name="cancelText">Text of the cancel button</param>
    /// <param name="multiline">false for single-line, true for multi-line text input</param>
    /// <param name="initialText">The optional initial text</param>
    /// <returns>The result of the dialog as well as the entered text</returns>
    public async Task<(DialogResult, string)> ShowInputTextDialog(string title, string watermark, string submitText, string cancelText, bool multiline, string initialText = "")
    {
        var contentDialog = CreateContentDialog(null!, title, string.Empty, submitText, null!, cancelText, null!);
        Avalonia.Controls.TextBox textBox;
        // iOS uses the native text box. The shared TextBox branch below does not run there.
        if (_platformService.IsiOs)
        {
            NativeTextBox nativeTextBox = multiline ? new NativeMultilineTextBox() : new NativeTextBox();
            nativeTextBox.Text = initialText;
            nativeTextBox.Watermark = watermark;
            if (multiline)
            {
                nativeTextBox.Height = 200;
            }
            StackPanel stackPanel = new StackPanel { Spacing = 10 };
            // A separate TextBlock stands in for the watermark on iOS.
            if (_platformService.IsiOs)
            {
                // There is a bug in the iOS input control that doesn't allow showing a watermark.
                TextBlock textBlock = new TextBlock { Text = watermark, TextWrapping = Avalonia.Media.TextWrapping.Wrap };
                stackPanel.Children.Add(textBlock);
            }
            stackPanel.Children.Add(nativeTextBox);
            contentDialog.ContentGrid.Children.Add(stackPanel);
            var result = await ShowAsync(contentDialog);
            // The text is read whatever the result, so callers must check the DialogResult before
            // using it.
            string text = nativeTextBox.Text;
            return (result, text);
        }
        else
        {
            textBox = new TextBox { Watermark = watermark, Text = initialText };
            textBox.TextWrapping = multiline ? TextWrapping.Wrap : TextWrapping.NoWrap;
            textBox.AcceptsReturn = multiline;
            if (multiline)
            {
                textBox.Height = 200;
                textBox.SetValue(Avalonia.Input.TextInput.TextInputOptions.ReturnKeyTypeProperty, Avalonia.Input.TextInput.TextInputReturnKeyType.Return);
            }
            contentDialog.ContentGrid.Children.Add(textBox);
            var result = await ShowAsync(contentDialog);
            // As on iOS, the text is returned even after cancelling.
            string text = textBox.Text!;
            return (result, text);
        }
    }

    /// <summary>Show a dialog to input a date.</summary>
    /// <param name="title">The title of the dialog</param>
    /// <param name="description">The description</param>
    /// <param name="submitText">The text of the submit button</param>
    /// <param name="cancelText">The text of the cancel button</param>
    /// <param name="initialDate">The initial date to be shown</param>
    /// <returns>The result of the dialog as well as the selected date</returns>
    public async Task<(DialogResult, DateTime)> ShowDateDialog(string title, string description, string submitText, string cancelText, DateTime initialDate)
    {
        var contentDialog = CreateContentDialog(null!, title, string.Empty, submitText, null!, cancelText, null!);
        TextBlock textBlock = new TextBlock { Text = description, TextWrapping = Avalonia.Media.TextWrapping.Wrap };
        // new DateTimeOffset(DateTime) takes the offset from the value's Kind. Local and
        // Unspecified values get the local offset.
        DatePicker datePicker = new DatePicker { Margin = new Avalonia.Thickness(0, 10, 0, 0), SelectedDate = new DateTimeOffset(initialDate) };
        StackPanel stackPanel = new StackPanel();
        stackPanel.Children.Add(textBlock);
        stackPanel.Children.Add(datePicker);
        contentDialog.ContentGrid.Children.Add(stackPanel);
        var result = await ShowAsync(contentDialog);

        // Returns the picker's date part converted back to DateTime, with the offset dropped.
        return (result, datePicker.SelectedDate!.Value.DateTime);
    }

    /// <summary>Show a dialog to input two times.</summary>
    /// <param name="title">The title of the dialog</param>
    /// <param name="submitText">The text of the submit button</param>
    /// <param name="cancelText">The text of the cancel button</param>
    /// <param name="initialFromTime">The initial from time to be shown</param>
    /// <param name="initialUntilTime">The initial until time to be shown</param>
    /// <returns>The result of the dialog as well as the selected times</returns>
    public async Task<(DialogResult, TimeSpan, TimeSpan)> ShowTimeDialog(string title, string submitText, string cancelText, TimeSpan initialFromTime, TimeSpan initialUntilTime)
    {
        var contentDialog = CreateContentDialog(null!, title, string.Empty, submitText, null!, cancelText, null!);

        TextBlock fromTimeTextBlock = new TextBlock { Text = DrateTo.TeacherStudio.Localization.Resources.EventFrom };
        TimePicker fromTimePicker = new TimePicker() { SelectedTime = initialFromTime };

        TextBlock untilTimeTextBlock = new TextBlock { Text = DrateTo.TeacherStudio.Localization.Resources.EventUntil };
        TimePicker untilTimePicker = new TimePicker() { SelectedTime = initialUntilTime };

        StackPanel stackPanel = new StackPanel { Spacing = 10 };
        stackPanel.Children.Add(fromTimeTextBlock);
        stackPanel.Children.Add(fromTimePicker);
        stackPanel.Children.Add(untilTimeTextBlock);
        stackPanel.Children.Add(untilTimePicker);
        contentDialog.ContentGrid.Children.Add(stackPanel);

        var result = await ShowAsync(contentDialog);

        // Both times are returned as picked, with no check that the from time precedes the until
        // time.
        return (result, fromTimePicker.SelectedTime!.Value, untilTimePicker.SelectedTime!.Value);
    }

    /// <summary>Show a dialog to select a day of the week.</summary>
    /// <param name="title">The title of the dialog</param>
    /// <param name="description">The description</param>
    /// <param name="submitText">The text of the submit button</param>
    /// <param name="cancelText">The text of the cancel button</param>
    /// <param name="initialDayOfWeek">The initial day of the week to be shown</param>
    /// <returns>The result of the dialog as well as the selected day of the week</returns>
    public async Task<(DialogResult, DayOfWeek)> ShowDayOfWeekDialog(string title, string description, string submitText, string cancelText, DayOfWeek initialDayOfWeek)
    {
        var contentDialog = CreateContentDialog(null!, title, string.Empty, submitText, null!, cancelText, null!);
        TextBlock textBlock = new TextBlock { Text = description, TextWrapping = Avalonia.Media.TextWrapping.Wrap };
        ComboBox comboBox = new ComboBox { Margin = new Avalonia.Thickness(0, 10, 0, 0), MinWidth = 300 };
        // The combo items are added in the order of this list. The selected index therefore maps
        // straight back to a DayOfWeek below.
        List<DayOfWeek> daysOfWeek = EnumExtensions.AsList<System.DayOfWeek>();
        foreach (DayOfWeek day in daysOfWeek)
        {
            comboBox.Items.Add(DateTimeExtensions.DayOfWeekToString(day));
        }
        // IndexOf gives the position in this list, which is not necessarily the enum's numeric
        // value.
        comboBox.SelectedIndex = daysOfWeek.IndexOf(initialDayOfWeek);
        StackPanel stackPanel = new StackPanel();
        stackPanel.Children.Add(textBlock);
        stackPanel.Children.Add(comboBox);
        contentDialog.ContentGrid.Children.Add(stackPanel);
        var result = await ShowAsync(contentDialog);

        return (result, daysOfWeek[comboBox.SelectedIndex]);
    }

    public async Task<DialogResult> ShowConfirmationDialog(string title, string text, string submitText, string cancelText)
    {
        var contentDialog = CreateContentDialog(null!, title, string.Empty, submitText, null!, cancelText, null!);
        contentDialog.Description = text;
        return await ShowAsync(contentDialog);
    }

    public async Task ShowProgressDialog(string title)
    {
        // No button texts or commands are given, so this dialog is expected to be closed by
        // Confirm or Cancel while it is topmost. Nested dialogs opened after it would have to
        // close first.
        var contentDialog = CreateContentDialog(null!, title, string.Empty, string.Empty, null!, string.Empty, null!);
        Avalonia.Controls.ProgressBar progressBar = new Avalonia.Controls.ProgressBar { IsIndeterminate = true };
        contentDialog.ContentGrid.Children.Add(progressBar);
        // The awaited result is discarded, and the task completes whenever the dialog is finished.
        await ShowAsync(contentDialog);
    }

    public async Task ShowInformationDialog(string title, string text, string submitText)
    {
        // Has only a primary button, with no secondary text.
        var contentDialog = CreateContentDialog(null!, title, string.Empty, submitText, null!, string.Empty, null!);
        contentDialog.Description = text;
        await ShowAsync(contentDialog);
    }

    public async Task<int> ShowSelectionDialog(string title, string submitText, List<string> entries)
    {
        var contentDialog = CreateContentDialog(null!, title, string.Empty, submitText, null!, DrateTo.TeacherStudio.Localization.Resources.Cancel, null!);
        ListBox listBox = new ListBox { ItemsSource = entries, SelectionMode = SelectionMode.Single };
        contentDialog.ContentGrid.Children.Add(listBox);
        var result = await ShowAsync(contentDialog);
        // Any result other than Primary gives -1. A Primary result with nothing selected also
        // gives -1, because that is the ListBox's SelectedIndex when empty.
        if (result == DialogResult.Primary)
        {
            return listBox.SelectedIndex;
        }
        return -1;
    }
}
