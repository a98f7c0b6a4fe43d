using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo.Common;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.Messages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using DrateTo.TeacherStudio.Models;
using DrateTo.TeacherStudio.ServiceInterfaces;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DrateTo.TeacherStudio.ViewModels
{
    /// <summary>
    /// View model for the lesson planning facet of a course appointment. It edits topic and
    /// description and shows, links, opens and caches the appointment's OneNote page, including ink
    /// and attached files.
    /// </summary>
    public class CourseAppointmentLessonPlanningViewModel : FacetteItemViewModel
    {
        private readonly IDataService _dataService;
        private readonly IContentDialogService _contentDialogService;

        private readonly IOneNoteService _oneNoteService;

        private readonly IDispatcherService _dispatcherService;

        private readonly ITeacherStudioSettingsService _settingsService;
        private readonly IMessageBoxService _messageBoxService;

        private readonly ICachingService _cachingService;

        private readonly ILauncherService _launcherService;

        private readonly INetworkService _networkService;

        private readonly IPlatformService _platformService;

        private readonly IHtmlParserService _htmlParserService;

        private readonly IHttpClientService _httpClientService;

        private readonly IPicturePickerService _picturePickerService;

        private readonly IApplicationInfoService _applicationInfoService;

        private readonly IStorageService _storageService;

        private readonly IRequestScopeFactory _requestScopeFactory;

        private readonly ICommandService _commandService;

        private readonly IOauthLoginService _oauthLoginService;

        private readonly ISyncState _syncState;

        private readonly IAssetsService _assetsService;
        private Course _course;
        private Appointment _appointment;

        private TokenHelper _tokenHelper;

        private bool _isSignedIn;

        private int _expiresIn;

        private string _html;
        private string _inkml;
        private string _inkmlUrl;
        private bool _isLoadingHtml = false;
        private bool _isLoadingPreview = false;
        private string _previewText;
        private string _title;

        private List<CloudProvider> _providersCache;
        private List<OneNoteFileTag> _files;
        private bool _hasInk = false;

        public CourseAppointmentLessonPlanningViewModel(IDataService dataService, IContentDialogService contentDialogService, IOneNoteService oneNoteService, IDispatcherService dispatcherService, ITeacherStudioSettingsService settingsService, IMessageBoxService messageBoxService, ICachingService cachingService, ILauncherService launcherService, INetworkService networkService, IPlatformService platformService, IApplicationInfoService applicationInfoService, IHtmlParserService htmlParserService, IHttpClientService httpClientService, IPicturePickerService picturePickerService, IStorageService storageService, IRequestScopeFactory requestScopeFactory, TokenHelper tokenHelper, ICommandService commandService, IOauthLoginService oauthLoginService, ISyncState syncState, IAssetsService assetsService)
        {
            _dataService = dataService;
            _contentDialogService = contentDialogService;
            _oneNoteService = oneNoteService;
            _dispatcherService = dispatcherService;
            _settingsService = settingsService;
            _messageBoxService = messageBoxService;
            _cachingService = cachingService;
            _launcherService = launcherService;
            _networkService = networkService;
            _platformService = platformService;
            _applicationInfoService = applicationInfoService;
            _htmlParserService = htmlParserService;
            _httpClientService = httpClientService;
            _picturePickerService = picturePickerService;
            _storageService = storageService;
            _requestScopeFactory = requestScopeFactory;
            _tokenHelper = tokenHelper;
            _commandService = commandService;
            _oauthLoginService = oauthLoginService;
            _assetsService = assetsService;

            // Signed-in state is derived only from whether a refresh token is stored.
            IsSignedIn = !string.IsNullOrEmpty(_settingsService.OneNoteRefreshToken);
            _syncState = syncState;
        }

        /// <summary>
        /// Returns to the caller at the first await, before the page has loaded.
        /// </summary>
        public async void Init(Course course, Appointment appointment)
        {
            _course = course;
            _appointment = appointment;
            IsSignedIn = !string.IsNullOrEmpty(_settingsService.OneNoteRefreshToken);

            if (IsSignedIn)
            {
                await LoadHtml(false, _appointment.oneNotePage, _appointment.id);
                await LoadPreview();
            }
        }

        public List<MenuItemViewModel> OneNoteMenuItems
        {
            get
            {
                // A new list is built on every read, so bindings get fresh item instances each
                // time.
                return new List<MenuItemViewModel>() { new MenuItemViewModel(Resources.RemoveOneNotePage, RemoveOneNotePageCommand), new MenuItemViewModel(Resources.Logout, LogoutOneNoteCommand) };
            }
        }

        public Course Course
        {
            get { return _course; }
        }

        public bool OneNoteTextPivotItemIsActive
        {
            // On Apple platforms the text view is always active, whatever the stored setting. The
            // setter compares against the stored setting, not this getter.
            get { return _platformService.IsApple || _settingsService.OneNoteTextPivotItemIsActive; }
            set
            {
                if (_settingsService.OneNoteTextPivotItemIsActive == value)
                {
                    return;
                }

                _settingsService.OneNoteTextPivotItemIsActive = value;
                OnPropertyChanged("OneNoteTextPivotItemIsActive");
                OnPropertyChanged("ShowWebView");
                OnPropertyChanged("SelectedPivotIndex");
            }
        }

        /// <summary>
        /// Index 0 is the text view and 1 is the ink view.
        /// </summary>
        public int SelectedPivotIndex
        {
            get
            {
                if (OneNoteTextPivotItemIsActive)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }

        public Appointment Appointment
        {
            get { return _appointment; }
        }

        public string DisplayTitle
        {
            get
            {
                return _title;
            }
        }

        private string _previewImage = string.Empty;

        public string PreviewImage
        {
            get { return _previewImage; }
            set { SetProperty(ref _previewImage, value); }
        }

        public string PreviewText
        {
            get { return _previewText; }
            set { SetProperty(ref _previewText, value); }
        }

        public bool IsLoadingHtml
        {
            get { return _isLoadingHtml; }
            set
            {
                SetProperty(ref _isLoadingHtml, value);
                OnPropertyChanged("ShowWebView");
                // Refresh is disabled while loading, so its availability has to be re-evaluated on
                // every change.
                RefreshOneNotePageCommand.NotifyCanExecuteChanged();
            }
        }

        public bool IsLoadingPreview
        {
            get { return _isLoadingPreview; }
            set { SetProperty(ref _isLoadingPreview, value); }
        }

        public string PreviewHtml
        {
            get { return _html; }
        }

        public bool ShowWebView
        {
            // The web view is hidden while loading. In the ink view it is shown only once the ink
            // HTML is available.
            get { return IsSignedIn && HasOneNoteLink && !IsLoadingHtml && (OneNoteTextPivotItemIsActive || (HasInk && !HasInkButNotLoaded)); }
        }

        public string PreviewInkml
        {
            get { return _inkml; }
        }

        public string PreviewInkmlUrl
        {
            get { return _inkmlUrl; }
        }
        public bool HasInkButNotLoaded
        {
            // True when the page HTML contains the ink marker but no ink page has been generated
            // or read from the cache yet.
            get { return _hasInk && string.IsNullOrEmpty(_inkml); }
        }

        public bool SupportsInk
        {
            get { return !_platformService.IsApple; }
        }

        public bool IsSignedIn
        {
            get { return _isSignedIn; }
            set
            {
                SetProperty(ref _isSignedIn, value);
                OnPropertyChanged("ShowOneNoteCommandBar");
                OnPropertyChanged("IsSignedOutWithPage");
                OnPropertyChanged("ShowWebView");
                LinkOneNotePageCommand.NotifyCanExecuteChanged();
                RefreshOneNotePageCommand.NotifyCanExecuteChanged();
                OpenOneNotePageCommand.NotifyCanExecuteChanged();
            }
        }

        public string Topic
        {
            get { return _appointment.descriptionShort; }
            set
            {
                // An unchanged topic triggers no save and no messages.
                if (_appointment.descriptionShort == value)
                {
                    return;
                }
                UpdateTopic(value);
            }
        }

        /// <summary>
        /// The messages are sent after the save completes, so listeners see the stored values.
        /// </summary>
        private async void UpdateTopic(string topic)
        {
            _appointment.descriptionShort = topic;
            OnPropertyChanged("Topic");
            await SaveChanges();
            Messenger.Send(new UpdateHeaderMessage());
            Messenger.Send(new ResetAppointmentMessage(_appointment, false, false));
        }

        public string Description
        {
            get { return _appointment.descriptionLong; }
            // Unlike Topic, every assignment saves, even an unchanged value.
            set { UpdateDescription(value); }
        }

        private async void UpdateDescription(string description)
        {
            if (_platformService.IsUWP)
            {
                // On UWP, carriage returns become line feeds. For example, "a\rb" is stored as
                // "a\nb", and "a\r\nb" becomes "a\n\nb".
                _appointment.descriptionLong = description.Replace('\r', '\n');
            }
            else
            {
                _appointment.descriptionLong = description;
            }
            OnPropertyChanged("Description");
            await SaveChanges();
        }

        public override string Title
        {
            get { return Resources.LessonPlaning; }
        }

        public bool HasOneNoteLink
        {
            get { return !string.IsNullOrEmpty(_appointment.oneNotePage); }
        }

        public bool HasOneNoteFiles
        {
            get
            {
                if (_files == null)
                {
                    return false;
                }
                return _files.Count > 0;
            }
        }

        public bool HasInk
        {
            get { return _hasInk; }
        }

        public bool CanEditOneNotePage
        {
            get { return HasOneNoteLink && !_platformService.IsiOs; }
        }

        public bool ShowOneNoteCommandBar
        {
            get { return IsSignedIn || HasOneNoteLink; }
        }

        public bool IsSignedOutWithPage
        {
            get { return !IsSignedIn && HasOneNoteLink; }
        }

        public List<OneNoteFileTagViewModel> OneNoteFiles
        {
            get
            {
                return new List<OneNoteFileTagViewModel>(_files.Select(file => _requestScopeFactory.CreateOneNoteFileTag(file)));
            }
        }

        #region commands

        RelayCommand _connectToOneNoteCommand;

        public RelayCommand ConnectToOneNoteCommand
        {
            get
            {
                return _connectToOneNoteCommand ?? (
                    _connectToOneNoteCommand = new RelayCommand(ConnectToOneNoteCommandExecute));
            }
        }

        private async void ConnectToOneNoteCommandExecute()
        {
            var connectDialogResult = await _contentDialogService.ShowConfirmationDialog(Resources.ConnectToOneNoteHeader, Resources.ConnectToOneNoteText, Resources.Connect, Resources.Cancel);
            if (connectDialogResult == DialogResult.Primary)
            {
                ConfirmConnectionToOneNoteCommand.Execute(null);
            }
        }

        RelayCommand _confirmConnectionToOneNoteCommand;

        public RelayCommand ConfirmConnectionToOneNoteCommand
        {
            get
            {
                return _confirmConnectionToOneNoteCommand ?? (
                    _confirmConnectionToOneNoteCommand = new RelayCommand(ConfirmConnectionToOneNoteCommandExecute));
            }
        }

        private async void ConfirmConnectionToOneNoteCommandExecute()
        {
            await ConfirmConnectionToOneNote();
        }

        /// <summary>
        /// Does nothing but show a message when offline. After login the cache is cleared, so
        /// titles, client URLs and HTML are fetched again, and the page is reloaded with force.
        /// </summary>
        public async Task ConfirmConnectionToOneNote()
        {
            if (!_networkService.IsNetworkAvailable())
            {
                await _messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
                return;
            }
            try
            {
                await _oauthLoginService.Login(_oneNoteService, OAuthLoginCause.Sync);
                IsSignedIn = !string.IsNullOrEmpty(_settingsService.OneNoteRefreshToken);
                await _cachingService.Clear();
                if (HasOneNoteLink)
                {
                    await LoadHtml(true, _appointment.oneNotePage, _appointment.id);
                    await LoadPreview();
                }
            }
            catch (Exception ex)
            {
                // Any failure in login, cache clearing or loading leaves the view signed out.
                IsSignedIn = false;
            }
        }

        public async Task ContinueBrowserLogin(Uri uri)
        {
            var response = _oneNoteService.ContinueLogin(uri, _settingsService.OAuthLoginState, _settingsService.OAuthLoginCodeVerifier);
            await _oauthLoginService.ContinueOAuthLogin(_oneNoteService, response, OAuthLoginCause.Sync);
            // Browser login completion takes its state from the sync state instead of the stored
            // refresh token.
            IsSignedIn = _syncState.IsSignedIn;
        }

        RelayCommand _linkOneNotePageCommand;

        public RelayCommand LinkOneNotePageCommand
        {
            get
            {
                return _linkOneNotePageCommand ?? (
                    _linkOneNotePageCommand = new RelayCommand(
                        LinkOneNotePageCommandExecute, CanLinkOneNotePageCommand));
            }
        }

        private bool CanLinkOneNotePageCommand()
        {
            return IsSignedIn;
        }

        private async void LinkOneNotePageCommandExecute()
        {
            IsLoadingHtml = true;
            SelectOneNotePageViewModel selectOneNotePage = _requestScopeFactory.CreateSelectOneNotePage(this, _appointment);

            var primaryTextResult = await _contentDialogService.ShowAsync(selectOneNotePage, Resources.ChooseOneNotePage, "ChooseOneNotePageTemplate", Resources.Select, selectOneNotePage.ConfirmOneNoteSelectionCommand, Resources.Cancel, null, null, null, "");
            if (primaryTextResult == DialogResult.Primary)
            {
                // SavePage returns the updated appointment. Its title and client URL are cached
                // from the selection, so Open can launch the page without another request.
                _appointment = await selectOneNotePage.SavePage();
                var parsedPageId = ParsePageId(_appointment.oneNotePage);
                await _cachingService.InsertText(parsedPageId.Item3 + "title", selectOneNotePage.SelectedPage.Page.Title);
                await _cachingService.InsertText(parsedPageId.Item3 + "curl", selectOneNotePage.SelectedPage.Page.Links.OneNoteClientUrl.Href);
                OnPropertyChanged("HasOneNoteLink");
                OnPropertyChanged("HasOneNoteFiles");
                OnPropertyChanged("HasInk");
                OnPropertyChanged("HasInkButNotLoaded");
                Messenger.Send(new HasOneNoteLinkChangedMessage(_appointment.id));
                OnPropertyChanged("CanEditOneNotePage");
                OnPropertyChanged("IsSignedOutWithPage");
                OnPropertyChanged("ShowOneNoteCommandBar");
                OnPropertyChanged("ShowWebView");
                RemoveOneNotePageCommand.NotifyCanExecuteChanged();
                OpenOneNotePageCommand.NotifyCanExecuteChanged();
                // Sets the field, not the property. IsLoadingHtml was set to true when the command
                // started, and LoadHtml returns early while it is true. Writing the field lets the
                // forced reload run without raising another round of change notifications.
                _isLoadingHtml = false;
                await LoadHtml(true, _appointment.oneNotePage, _appointment.id, true);
                await LoadPreview();
                RefreshOneNotePageCommand.NotifyCanExecuteChanged();
            }
            // Runs on cancel too, so the loading flag set at the start is always cleared.
            IsLoadingHtml = false;
        }

        RelayCommand _removeOneNotePageCommand;

        public RelayCommand RemoveOneNotePageCommand
        {
            get
            {
                return _removeOneNotePageCommand ?? (
                    _removeOneNotePageCommand = new RelayCommand(
                        RemoveOneNotePageCommandExecute, CanRemoveOneNotePageCommand));
            }
        }

        private bool CanRemoveOneNotePageCommand()
        {
            return !string.IsNullOrEmpty(_appointment.oneNotePage);
        }

        private async void RemoveOneNotePageCommandExecute()
        {
            IsLoadingHtml = true;
            if (await _messageBoxService.ShowAsync(Resources.RemoveOneNotePageText, Resources.RemoveOneNotePage, MessagingButtons.YesNo) == MessagingResult.Yes)
            {
                // Replaces the appointment with the one returned after removal, so HasOneNoteLink
                // and the commands reflect the unlinked state.
                _appointment = await _commandService.RemoveOneNotePage(_appointment.id);
                OnPropertyChanged("HasOneNoteLink");
                OnPropertyChanged("HasOneNoteFiles");
                OnPropertyChanged("HasInk");
                OnPropertyChanged("HasInkButNotLoaded");
                Messenger.Send(new HasOneNoteLinkChangedMessage(_appointment.id));
                OnPropertyChanged("CanEditOneNotePage");
                OnPropertyChanged("IsSignedOutWithPage");
                OnPropertyChanged("ShowOneNoteCommandBar");
                OnPropertyChanged("ShowWebView");
                _title = string.Empty;
                OnPropertyChanged("DisplayTitle");
                LinkOneNotePageCommand.NotifyCanExecuteChanged();
                OpenOneNotePageCommand.NotifyCanExecuteChanged();
            }
            IsLoadingHtml = false;
        }

        RelayCommand _openOneNotePageCommand;

        public RelayCommand OpenOneNotePageCommand
        {
            get
            {
                return _openOneNotePageCommand ?? (
                    _openOneNotePageCommand = new RelayCommand(
                        OpenOneNotePageCommandExecute, CanOpenOneNotePageCommand));
            }
        }

        private bool CanOpenOneNotePageCommand()
        {
            return IsSignedIn && HasOneNoteLink;
        }

        private async void OpenOneNotePageCommandExecute()
        {
            IsLoadingHtml = true;
            try
            {
                var parsedPageId = ParsePageId(_appointment.oneNotePage);
                // A cached client URL is launched directly with no token refresh. Otherwise the
                // client is launched through the service, but only if the access token can be
                // refreshed.
                string clientUrl = await _cachingService.GetText(parsedPageId.Item3 + "curl");
                if (!string.IsNullOrEmpty(clientUrl))
                {
                    try
                    {
                        await _launcherService.LaunchUriAsync(new Uri(clientUrl));
                    }
                    catch (LauncherServiceNotInstalledException ex)
                    {
                        await _messageBoxService.ShowAsync(Resources.OneNoteNotInstalledDescription, Resources.OneNoteNotInstalled);
                    }
                    // Returning inside the try still runs the finally, so the loading flag is
                    // cleared.
                    return;
                }

                if (await _oauthLoginService.RefreshAccessToken(_oneNoteService, OAuthLoginCause.Sync))
                {
                    try
                    {
                        await _oneNoteService.LaunchClient(_appointment.oneNotePage);
                    }
                    catch (LauncherServiceNotInstalledException ex)
                    {
                        await _messageBoxService.ShowAsync(Resources.OneNoteNotInstalledDescription, Resources.OneNoteNotInstalled);
                    }
                }
            }
            finally
            {
                IsLoadingHtml = false;
            }
        }

        RelayCommand _refreshOneNotePageCommand;

        public RelayCommand RefreshOneNotePageCommand
        {
            get
            {
                return _refreshOneNotePageCommand ?? (
                    _refreshOneNotePageCommand = new RelayCommand(
                        RefreshOneNotePageCommandExecute, CanRefreshOneNotePageCommand));
            }
        }

        private bool CanRefreshOneNotePageCommand()
        {
            return IsSignedIn && HasOneNoteLink && !IsLoadingHtml;
        }

        private async void RefreshOneNotePageCommandExecute()
        {
            await LoadHtml(true, _appointment.oneNotePage, _appointment.id);
            await LoadPreview();
        }

        RelayCommand _logoutOneNoteCommand;

        public RelayCommand LogoutOneNoteCommand
        {
            get
            {
                return _logoutOneNoteCommand ?? (
                    _logoutOneNoteCommand = new RelayCommand(
                        LogoutOneNoteCommandExecute));
            }
        }

        private async void LogoutOneNoteCommandExecute()
        {
            IsLoadingHtml = true;
            // Logout clears the refresh token and only the notebooks cache entry. Cached page
            // HTML, titles and client URLs stay.
            _settingsService.OneNoteRefreshToken = string.Empty;
            IsSignedIn = false;
            await _cachingService.Invalidate("onenotenotebooks");
            IsLoadingHtml = false;
        }

        RelayCommand _showOneNoteAttachedFilesInfoCommand;

        public RelayCommand ShowOneNoteAttachedFilesInfoCommand
        {
            get
            {
                return _showOneNoteAttachedFilesInfoCommand ?? (
                    _showOneNoteAttachedFilesInfoCommand = new RelayCommand(
                        ShowOneNoteAttachedFilesInfoCommandExecute));
            }
        }

        private async void ShowOneNoteAttachedFilesInfoCommandExecute()
        {
            await _messageBoxService.ShowAsync(string.Format(Resources.OneNotePageFileInfo, GetOneNoteFilesText()), Resources.OneNotePageHasFiles);
        }

        private string GetOneNoteFilesText()
        {
            var sb = new StringBuilder();
            foreach (var file in _files)
            {
                sb.AppendLine("- " + file.Name);
            }
            return sb.ToString();
        }

        RelayCommand _showOneNoteInkInfoCommand;

        public RelayCommand ShowOneNoteInkInfoCommand
        {
            get
            {
                return _showOneNoteInkInfoCommand ?? (
                    _showOneNoteInkInfoCommand = new RelayCommand(
                        ShowOneNoteInkInfoCommandExecute));
            }
        }

        private async void ShowOneNoteInkInfoCommandExecute()
        {
            await _messageBoxService.ShowAsync(string.Format(Resources.OneNotePageHasInkInfo, GetOneNoteFilesText()), Resources.OneNotePageHasInk);
        }

        #endregion

        private async Task SaveChanges()
        {
            await _commandService.UpdateLessonPlan(_appointment.id, _appointment.descriptionShort, _appointment.descriptionLong);
        }

        public override void UpdateSelectedItem(Model selectedItem)
        {
            Messenger.Send(new ClearOneNotePreviewMessage());
            var selectedAppointment = selectedItem as Appointment;
            // A full reload happens only when the selection is a different appointment. The same
            // id just replaces the reference. A non-Appointment selection changes nothing, but the
            // clear-preview message is still sent.
            bool forceUpdate = selectedAppointment != null && selectedAppointment.id != _appointment.id;

            if (selectedAppointment != null)
            {
                _appointment = selectedAppointment;
                if (forceUpdate)
                {
                    UpdateUI();
                }
            }
        }

        internal void UpdateUI()
        {
            // Rereads the appointment from the data service. Files and ink are reset before the
            // deferred load, so the previous appointment's attachments and ink state are not shown
            // meanwhile.
            _appointment = _dataService.GetAppointment(_appointment.id);

            OnPropertyChanged("Topic");
            OnPropertyChanged("Description");
            OnPropertyChanged("HasOneNoteLink");
            _files = new List<OneNoteFileTag>();
            _hasInk = false;
            OnPropertyChanged("HasOneNoteFiles");
            OnPropertyChanged("HasInk");
            OnPropertyChanged("HasInkButNotLoaded");
            Messenger.Send(new HasOneNoteLinkChangedMessage(_appointment.id));
            OnPropertyChanged("CanEditOneNotePage");
            OnPropertyChanged("ShowOneNoteCommandBar");
            OnPropertyChanged("ShowWebView");
            LinkOneNotePageCommand.NotifyCanExecuteChanged();
            RemoveOneNotePageCommand.NotifyCanExecuteChanged();
            OpenOneNotePageCommand.NotifyCanExecuteChanged();
            RefreshOneNotePageCommand.NotifyCanExecuteChanged();
            // The HTML load is queued on the dispatcher, so UpdateUI returns before the page
            // content arrives.
            _dispatcherService.BeginInvoke(async () =>
            {
                await LoadHtml(false, _appointment.oneNotePage, _appointment.id);
                await LoadPreview();
            }, true);
        }

        /// <summary>
        /// Splits a stored page reference into (isTeam, isSite, pageId, siteId, teamId). For
        /// example, "P|site|S" gives (false, true, "P", "S", ""), "P|team|T" gives (true, false,
        /// "P", "", "T"), and a plain "P" gives (false, false, "P", "", ""). Item3 is the key
        /// prefix for every cache entry of the page.
        /// </summary>
        private (bool, bool, string, string, string) ParsePageId(string page)
        {
            if (page.Contains("|site|"))
            {
                var parts = page.Split("|site|", StringSplitOptions.RemoveEmptyEntries);
                return (false, true, parts[0], parts[1], string.Empty);
            }
            else if (page.Contains("|team|"))
            {
                var parts = page.Split("|team|", StringSplitOptions.RemoveEmptyEntries);
                return (true, false, parts[0], string.Empty, parts[1]);
            }
            else
            {
                return (false, false, page, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Reads only the cached title and never goes to the network. If no page is linked, the
        /// title is emptied.
        /// </summary>
        public async Task LoadTitle()
        {
            var page = _appointment.oneNotePage;

            if (!string.IsNullOrEmpty(page))
            {
                var parsedPageId = ParsePageId(page);
                _title = await _cachingService.GetText(parsedPageId.Item3 + "title");
            }
            else
            {
                _title = string.Empty;
            }
            OnPropertyChanged("DisplayTitle");
        }

        /// <summary>
        /// A single slot, so it acts as an async lock for LoadHtml.
        /// </summary>
        private SemaphoreSlim _loadHtmlMutex = new SemaphoreSlim(1);

        private async Task LoadHtml(bool force, string oneNotePage, int appointmentId, bool showErrorMessage = false)
        {
            // Only one LoadHtml runs at a time. A second call waits here and then usually returns
            // at the _isLoadingHtml check below, because the first call resets that flag in its
            // finally before releasing.
            await _loadHtmlMutex.WaitAsync();
            try
            {
                _title = string.Empty;
                // Returns early if a load is already flagged or no page is linked. The title
                // cleared above is still published, so DisplayTitle goes blank.
                if (_isLoadingHtml || string.IsNullOrEmpty(oneNotePage))
                {
                    OnPropertyChanged("DisplayTitle");
                    return;
                }

                IsLoadingHtml = true;
                try
                {
                    var parsedPageId = ParsePageId(oneNotePage);

                    var cachedPageTitle = await _cachingService.GetText(parsedPageId.Item3 + "title");

                    // The cached title is used only when the load is not forced. A forced load
                    // always refetches the page metadata when online.
                    if (!force && !string.IsNullOrEmpty(cachedPageTitle))
                    {
                        _title = cachedPageTitle;
                        OnPropertyChanged("DisplayTitle");
                    }
                    else
                    {
                        if (!_networkService.IsNetworkAvailable())
                        {
                            if (force)
                            {
                                await _messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
                            }

                            // When offline and no usable cached title exists, this returns before
                            // the cached HTML below is read. The finally block still clears
                            // IsLoadingHtml.
                            return;
                        }

                        if (await _oauthLoginService.RefreshAccessToken(_oneNoteService, OAuthLoginCause.Sync))
                        {
                            OneNotePage page;
                            if (parsedPageId.Item2)
                            {
                                page = await _oneNoteService.GetPageBySite(parsedPageId.Item4, parsedPageId.Item3);
                            }
                            else if (parsedPageId.Item1)
                            {
                                page = await _oneNoteService.GetPageByTeam(parsedPageId.Item5, parsedPageId.Item3);
                            }
                            else
                            {
                                page = await _oneNoteService.GetPage(parsedPageId.Item3);
                            }

                            if (page != null)
                            {
                                _title = page.Title;
                                await _cachingService.InsertText(parsedPageId.Item3 + "title", page.Title);
                                OnPropertyChanged("DisplayTitle");
                                await _cachingService.InsertText(parsedPageId.Item3 + "curl", page.Links.OneNoteClientUrl.Href);
                            }
                        }
                    }

                    var html = await _cachingService.GetText(parsedPageId.Item3);

                    // On the cached path nothing is fetched. Ink, attachments and HTML are
                    // restored from the entries written by the network path below, so both paths
                    // must keep the same keys: Item3, Item3+"files", and
                    // "inkml"/Item3+"inkmlhtml.html".
                    if (!force && !string.IsNullOrEmpty(html))
                    {
                        _html = html;

                        // Apple platforms skip ink, matching SupportsInk.
                        if (!_platformService.IsApple)
                        {
                            string myDocumentsFolder = _storageService.GetBasePath();

                            _inkmlUrl = System.IO.Path.Combine(myDocumentsFolder, (await _storageService.GetCacheFolder()).FullPath, "inkml", parsedPageId.Item3 + "inkmlhtml.html");
                            if (_platformService.IsApple)
                            {
                                _inkmlUrl = "file:///" + _inkmlUrl;
                            }

                            var inkmlHtml = await _cachingService.GetText("inkml", parsedPageId.Item3 + "inkmlhtml.html");
                            _inkml = inkmlHtml;
                        }

                        // The ink marker is detected the same way on both paths, by this exact
                        // comment string in the page HTML.
                        _hasInk = html.Contains("<!-- InkNode is not supported -->");

                        var filesString = await _cachingService.GetText(parsedPageId.Item3 + "files");
                        _files = new List<OneNoteFileTag>();
                        if (!string.IsNullOrEmpty(filesString))
                        {
                            _files = JsonConvert.DeserializeObject<List<OneNoteFileTag>>(filesString);
                        }
                        _dispatcherService.BeginInvoke(() =>
                        {
                            OnPropertyChanged("HasOneNoteFiles");
                            OnPropertyChanged("HasInk");
                            OnPropertyChanged("HasInkButNotLoaded");
                        }, true);

                        Messenger.Send(new UpdateOneNotePreviewMessage(appointmentId));
                    }
                    else
                    {
                        if (!_networkService.IsNetworkAvailable())
                        {
                            if (force)
                            {
                                await _messageBoxService.ShowAsync(Resources.NoInternetConnectionDescription, Resources.NoInternetConnection);
                            }

                            return;
                        }

                        if (await _oauthLoginService.RefreshAccessToken(_oneNoteService, OAuthLoginCause.Sync))
                        {
                            (string, string) response = (string.Empty, string.Empty);
                            // Site is checked before team. ParsePageId never sets both flags.
                            if (parsedPageId.Item2)
                            {
                                response = await _oneNoteService.GetPageHtmlContentWithInkmlBySite(parsedPageId.Item4, parsedPageId.Item3);
                            }
                            else if (parsedPageId.Item1)
                            {
                                response = await _oneNoteService.GetPageHtmlContentWithInkmlByTeam(parsedPageId.Item5, parsedPageId.Item3);
                            }
                            else
                            {
                                response = await _oneNoteService.GetPageHtmlContentWithInkml(parsedPageId.Item3);
                            }
                            _html = response.Item1;
                            // Ink content exists only when the second element of the response is
                            // non-empty. The generated page loads jquery.js and inkml.js by
                            // relative path, so both are copied into the "inkml" cache folder
                            // first. Its canvas reads Item3+"inkml", which is stored in the same
                            // folder next.
                            if (!string.IsNullOrEmpty(response.Item2))
                            {
                                await WriteToInkmlCacheFolder("jquery.js");
                                await WriteToInkmlCacheFolder("inkml.js");
                                var inkmlHtml = "<html><head><script type=\"text/javascript\" src=\"jquery.js\"></script><script type=\"text/javascript\" src=\"inkml.js\"></script></head><body><canvas data-inkml-src=\"" + parsedPageId.Item3 + "inkml\" width=\"5000\" height=\"5000\" /></body></html>";
                                await _cachingService.InsertText("inkml", parsedPageId.Item3 + "inkml", response.Item2);
                                await _cachingService.InsertText("inkml", parsedPageId.Item3 + "inkmlhtml.html", inkmlHtml);
                                string myDocumentsFolder = (await _storageService.GetCacheFolder()).FullPath;

                                // Points to the generated ink page in the "inkml" cache folder. On
                                // Apple the path is turned into a file URI.
                                _inkmlUrl = System.IO.Path.Combine(myDocumentsFolder, "inkml", parsedPageId.Item3 + "inkmlhtml.html");
                                if (_platformService.IsApple)
                                {
                                    _inkmlUrl = "file:///" + _inkmlUrl;
                                }

                                _inkml = inkmlHtml;
                            }

                            // The cleaned page id names the downloaded image files. With index i,
                            // they become for example "<id>img0", "<id>img1", so images of one
                            // page do not overwrite each other.
                            var fileSafePageId = ParsePageId(oneNotePage).Item3.CleanFileName();

                            var imgTags = _htmlParserService.GetAllTags("img", _html);
                            for (int i = 0; i < imgTags.Count(); i++)
                            {
                                var tag = imgTags[i];
                                var value = string.Empty;
                                if (tag.TryGetValue("src", out value))
                                {
                                    var url = value.Replace("siteCollections", "sites");
                                    url = url.Replace("?publicAuth=true&", "?");
                                    string dataSourceType = string.Empty;
                                    // Only images with a data-src-type are downloaded and inlined,
                                    // because that value becomes the MIME type of the data URI.
                                    // Other images keep their URL.
                                    if (tag.TryGetValue("data-src-type", out dataSourceType))
                                    {
                                        var fileName = fileSafePageId + "img" + i;

                                        // The download is authorized with the token refreshed just
                                        // above.
                                        var file = await _httpClientService.DownloadFile(url, StorageFolderType.Import, fileName, ((IOAuthService)_oneNoteService).AccessToken);
                                        var bytes = await _picturePickerService.GetBytes(file);

                                        try
                                        {
                                            await file.DeleteAsync();
                                        }
                                        catch (Exception ex)
                                        {
                                            // When the OneDrive grabbed the file meanwhile, it cannot be deleted
                                            // since there is no better way to sync a non file path based solution with 
                                            // UWP API, we just ignore the exception here and don't clean the synced
                                            // images from the import folder afterwards
                                        }
                                        _html = _html.Replace(value, "data:" + dataSourceType + ";base64," + System.Convert.ToBase64String(bytes));
                                    }
                                }
                            }
                            var imgA = _htmlParserService.GetAllTags("a", _html);
                            for (int i = 0; i < imgA.Count(); i++)
                            {
                                var tag = imgA[i];
                                var value = string.Empty;
                                if (tag.TryGetValue("href", out value))
                                {
                                    if (value.StartsWith("http://"))
                                    {
                                        _html = _html.Replace(value, value + "\" target=\"blank");
                                    }
                                }
                            }

                            var objects = _htmlParserService.GetAllTags("object", _html);

                            _files = new List<OneNoteFileTag>();
                            foreach (var obj in objects)
                            {
                                var fileName = string.Empty;
                                var fileType = string.Empty;
                                // Only object tags that carry both data-attachment and type count
                                // as attached files.
                                if (obj.TryGetValue("data-attachment", out fileName)
                                    && obj.TryGetValue("type", out fileType))
                                {
                                    var dataTag = new OneNoteFileTag() { Name = fileName, Type = fileType };
                                    _files.Add(dataTag);
                                }
                            }

                            // The file list is cached only when it is non-empty.
                            if (_files.Count > 0)
                            {
                                await _cachingService.InsertText(parsedPageId.Item3 + "files", JsonConvert.SerializeObject(_files));
                            }

                            // keep, as this will prevent Audio recordings from automatically playing.
                            _html = _html.Replace("autoplay=true", "autoplay=false");
                            // The HTML is cached after all rewrites, so the cached path later
                            // shows the inlined images, the adjusted links and the disabled
                            // autoplay without refetching.
                            await _cachingService.InsertText(parsedPageId.Item3, _html);
                            if (_html.Contains("<!-- InkNode is not supported -->"))
                            {
                                _hasInk = true;
                            }

                            // These notifications are raised through the dispatcher, and the same
                            // happens on the cached path.
                            _dispatcherService.BeginInvoke(() =>
                            {
                                OnPropertyChanged("HasOneNoteFiles");
                                OnPropertyChanged("HasInk");
                                OnPropertyChanged("HasInkButNotLoaded");
                            }, true);

                            Messenger.Send(new UpdateOneNotePreviewMessage(appointmentId));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are swallowed unless the caller asks to show them. Only linking
                    // a new page passes true.
                    if (showErrorMessage)
                    {
                        await _messageBoxService.ShowAsync(ex.Message, Resources.OneNoteLoadHtmlErrorTitle);
                    }
                }
                finally
                {
                    // Runs after every early return and error inside the inner try, so the loading
                    // flag never stays set.
                    IsLoadingHtml = false;
                    OnPropertyChanged("IsSignedOutWithPage");
                }
            }
            finally
            {
                _loadHtmlMutex.Release();
            }
        }

        /// <summary>
        /// Creates the "inkml" folder when it is missing, and copies the bundled script from Data/
        /// only if the file is not already there. Empty asset text writes nothing.
        /// </summary>
        private async Task WriteToInkmlCacheFolder(string filename)
        {
            var importFolder = await _storageService.GetCacheFolder();
            IStorageFolderWrapper cacheFolder;
            try
            {
                cacheFolder = await importFolder.GetFolder("inkml");
            }
            catch (System.IO.FileNotFoundException ex)
            {
                cacheFolder = await importFolder.CreateFolderAsync("inkml");
            }
            try
            {
                // no error if file exists, else exception is caught and file is created
                await cacheFolder.GetFileAsync(filename);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                var fileText = await _assetsService.ReadTextFromFileAsync("Data/" + filename);
                if (!string.IsNullOrEmpty(fileText))
                {
                    await cacheFolder.WriteTextAsync(filename, fileText);
                }
            }
        }

        private async Task LoadPreview()
        {
            // Only yields back to the caller. No preview data is loaded here.
            await Task.Yield();
        }
    }
}
