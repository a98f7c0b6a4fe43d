using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using CommunityToolkit.Mvvm.Messaging;
using Avalonia.Interactivity;
using Avalonia.Media;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Messages;
using DrateTo.TeacherStudio.Services;
using DrateTo.TeacherStudio.ViewModels;
using TeacherStudio.Avalonia.Services;
using TeacherStudio.Controls;
using TeacherStudio.Services;
using ViewModels;

namespace TeacherStudio.Views;

/// <summary>
/// The shell: a header for the current page, the page host and the dialog host above it.
/// </summary>
public partial class MainView : UserControl
{
    private readonly AvaloniaNavigationService _navigationService;
    private INotifyPropertyChanged? _headerSource;

    public MainView()
    {
        InitializeComponent();
        // The shell binds to its own view model. The sync button binds to a separate settings view
        // model, so its DataContext is set on its own.
        DataContext = IoC.GetService<MainViewModel>();
        SyncButton.DataContext = IoC.GetService<ShellSyncSettingsViewModel>();

        ((AvaloniaDialogService)IoC.GetService<IContentDialogService>()).Init(DialogHost, DialogBackdrop, DialogWindow);

        // The cast requires that IoC hands out the Avalonia navigation service; any other
        // registration throws here.
        _navigationService = (AvaloniaNavigationService)IoC.GetService<INavigationService>();
        _navigationService.Frame = PageHost;
        _navigationService.OnNavigation += (_, _) => UpdateHeader();
        // A page changes its header by raising PropertyChanged or sending UpdateHeaderMessage.
        WeakReferenceMessenger.Default.Register<UpdateHeaderMessage>(this, (_, _) => UpdateHeader());
    }

    /// <summary>
    /// The order matters: the TopLevel must be known before any picker runs, the password must be
    /// entered before data loads, and the data layer must be running before the first page opens.
    /// Being async void, a failure in these awaits is not caught here.
    /// </summary>
    protected override async void OnLoaded(RoutedEventArgs e)
    {
        base.OnLoaded(e);
        // The storage and folder pickers reach the platform through the TopLevel, which exists
        // only once the view is shown.
        var topLevel = TopLevel.GetTopLevel(this);
        IoC.GetService<IAvaloniaTopLevelService>().TopLevel = topLevel;
        if (IoC.GetService<IFolderPickerService>() is AvaloniaFolderPickerService folderPicker)
        {
            folderPicker.TopLevel = topLevel;
        }
        // With the startup password on, nothing is opened before it is entered.
        await IoC.GetService<CheckLoginPasswordViewModel>().CheckLoginPassword();
        // The data layer starts before the first page reads it.
        await IoC.GetService<ApplicationStateService>().Start();
        _navigationService.NavigateTo("Views.HomeView");
    }

    /// <summary>
    /// Reads the whole header again from the current page's view model. Only the current page's
    /// PropertyChanged is followed: when the page changes, the old handler is removed before the
    /// new one is added, so a page left behind no longer redraws the header.
    /// </summary>
    private void UpdateHeader()
    {
        var viewModel = _navigationService.CurrentViewModel;
        if (_headerSource != viewModel as INotifyPropertyChanged)
        {
            if (_headerSource != null) _headerSource.PropertyChanged -= HeaderSource_OnPropertyChanged;
            _headerSource = viewModel as INotifyPropertyChanged;
            if (_headerSource != null) _headerSource.PropertyChanged += HeaderSource_OnPropertyChanged;
        }
        TitleText.Text = viewModel?.Title;
        SubtitleText.Text = viewModel?.Subtitle;
        HeaderAvatar.Initials = viewModel?.Initials;
        HeaderAvatar.ImageSource = viewModel?.ImageSource as IImage;
        // The avatar is hidden only when there are neither initials nor an image.
        HeaderAvatar.IsVisible = !string.IsNullOrEmpty(viewModel?.Initials) || HeaderAvatar.ImageSource != null;
        // A color that parses fills the header and turns its text white. A null or unparsable
        // color clears both values back to the theme's.
        if (Color.TryParse(viewModel?.Color, out var color))
        {
            Header.Background = new SolidColorBrush(color);
            Header.SetValue(TextElement.ForegroundProperty, Brushes.White);
        }
        else
        {
            Header.ClearValue(Border.BackgroundProperty);
            Header.ClearValue(TextElement.ForegroundProperty);
        }
        // Back shows only when a page lies below the current one.
        BackButton.IsVisible = _navigationService.NavigationStackCount > 1;
        PageMenuButton.IsVisible = viewModel is IHasMenuItems;
    }

    /// <summary>
    /// The menu is built anew on every click, so it holds the page's items as they are at that
    /// moment.
    /// </summary>
    private void PageMenuButton_OnClick(object? sender, RoutedEventArgs e)
    {
        if (_navigationService.CurrentViewModel is not IHasMenuItems page)
            return;
        var menu = new MenuFlyout();
        foreach (var item in AppointmentMenuFlyout.ToMenuItems(page.GetMenuItems()))
            menu.Items.Add(item);
        menu.ShowAt(PageMenuButton);
    }

    private void HeaderSource_OnPropertyChanged(object? sender, PropertyChangedEventArgs e) => UpdateHeader();

    private void MenuButton_OnClick(object? sender, RoutedEventArgs e)
    {
        // Each menu button carries its target page name in Tag; a button without a string Tag
        // throws.
        _navigationService.NavigateTo((string)((Control)sender!).Tag!);
    }

    private void BackButton_OnClick(object? sender, RoutedEventArgs e)
    {
        _navigationService.GoBack();
    }
}
