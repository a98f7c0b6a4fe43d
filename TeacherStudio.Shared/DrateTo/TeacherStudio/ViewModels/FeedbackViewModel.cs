using System;
using CommunityToolkit.Mvvm.ComponentModel;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio.Localization;
using CommunityToolkit.Mvvm.Input;
using ITeacherStudioSettingsService = DrateTo.TeacherStudio.ServiceInterfaces.ITeacherStudioSettingsService;
using IDataService = DrateTo.TeacherStudio.ServiceInterfaces.IDataService;

namespace DrateTo.TeacherStudio.ViewModels
{
    public class FeedbackViewModel : ObservableObject
    {
        readonly ILauncherService _launcherService;
        readonly IPackageService _packageService;
        readonly IApplicationInfoService _applicationInfoService;
        readonly IPlatformService _platformService;
        readonly ITeacherStudioSettingsService _settingsService;
        readonly IEmailService _emailService;
        readonly IStorageService _storageService;
        readonly IApiContractService _apiContractService;
        readonly IStoreAppService _storeAppService;
        readonly ICultureService _cultureService;
        readonly IDataService _dataService;
        readonly IMessageBoxService _messageBoxService;

        public FeedbackViewModel(
            ILauncherService launcherService, IPackageService packageService, IApplicationInfoService applicationInfoService, IPlatformService platformService,
            ITeacherStudioSettingsService settingsService, IEmailService emailService, IStorageService storageService, IApiContractService apiContractService,
            IStoreAppService storeAppService, ICultureService cultureService, IDataService dataService, IMessageBoxService messageBoxService)
        {
            _dataService = dataService;
            _launcherService = launcherService;
            _packageService = packageService;
            _applicationInfoService = applicationInfoService;
            _platformService = platformService;
            _settingsService = settingsService;
            _emailService = emailService;
            _storageService = storageService;
            _apiContractService = apiContractService;
            _storeAppService = storeAppService;
            _cultureService = cultureService;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Tied to the German culture only; other cultures hide this link.
        /// </summary>
        public bool IsUservoiceAvailable
        {
            get
            {
                return _cultureService.IsGerman();
            }
        }

        public bool IsSocialMediaAvailable
        {
            get
            {
                return _cultureService.IsGerman();
            }
        }

        /// <summary>
        /// Hidden on macOS only; every other platform shows the store entry.
        /// </summary>
        public bool IsAvailableInAppStore
        {
            get
            {
                return !_platformService.IsMacOs;
            }
        }

        /// <summary>
        /// Checked in order Apple, Android, UWP; on any other platform there is no logo, so the
        /// path is empty.
        /// </summary>
        public string StoreImage
        {
            get
            {
                if (_platformService.IsApple)
                {
                    return "avares://TeacherStudio.Avalonia/Assets/AppleAppStoreLogo.png";
                }
                else if (_platformService.IsAndroid)
                {
                    return "avares://TeacherStudio.Avalonia/Assets/GooglePlayStoreLogo.png";
                }
                else if (_platformService.IsUWP)
                {
                    return "avares://TeacherStudio.Avalonia/Assets/Microsoft-Store-Logo.png";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public string DisplayTitle
        {
            get
            {
                // Joins the app version with two data model versions, one from settings and one
                // determined from the data, e.g. "Feedback 2.1_5_5" when both report 5.
                string displayTitle = Resources.Feedback + " " + Version + "_" + _settingsService.DataModelVersion.ToString() + "_" + _dataService.DetermineDataModelVersion().ToString();
                if (_applicationInfoService.IsBeta)
                {
                    displayTitle += " BETA";
                }
                return displayTitle;
            }
        }

        public string Version
        {
            get
            {
                return _applicationInfoService.GetApplicationVersion();
            }
        }

        /// <summary>
        /// Written straight through to settings, so the choice persists beyond this page.
        /// </summary>
        public bool AttachDebugLogs
        {
            get
            {
                return _settingsService.AttachDebugLogs;
            }
            set
            {
                _settingsService.AttachDebugLogs = value;
                OnPropertyChanged();
            }
        }

        public bool IsBeta
        {
            get
            {
                return _applicationInfoService.IsBeta;
            }
        }

        private RelayCommand _visitFacebookCommand;

        public RelayCommand VisitFacebookCommand
        {
            get
            {
                return _visitFacebookCommand ?? (_visitFacebookCommand = new RelayCommand(VisitFacebookCommandExecute));
            }
        }

        private void VisitFacebookCommandExecute()
        {
            // The launch task is discarded; the command returns at once and any failure of the
            // launch is not observed here.
            _ = _launcherService.LaunchUriAsync(new Uri("https://www.facebook.com/exampleapp"));
        }

        private RelayCommand _visitStoreCommand;

        public RelayCommand VisitStoreCommand
        {
            get
            {
                return _visitStoreCommand ?? (_visitStoreCommand = new RelayCommand(VisitStoreCommandExecute));
            }
        }

        /// <summary>
        /// async void because RelayCommand takes a synchronous action; an exception here is not
        /// returned to the caller.
        /// </summary>
        private async void VisitStoreCommandExecute()
        {
            await _storeAppService.LaunchReviewPage();
        }

        private RelayCommand _sendMailCommand;

        public RelayCommand SendMailCommand
        {
            get
            {
                return _sendMailCommand ?? (_sendMailCommand = new RelayCommand(SendMailCommandExecute));
            }
        }

        /// <summary>
        /// Activated machines get a "Plus-" marker in the mail subject; others get nothing.
        /// </summary>
        private string GetSubjectPlusString()
        {
            if (_settingsService.MachineIsActivated)
            {
                return "Plus-";
            }
            return string.Empty;
        }

        private async void SendMailCommandExecute()
        {
            // Subject order is fixed: prefix, optional Plus marker, platform name, optional "
            // BETA", then "-" and the version, e.g. "TeacherStudio-Feedback-Plus-Android
            // BETA-2.1".
            string subject = "TeacherStudio-Feedback-" + GetSubjectPlusString() + _platformService.PlatformName;

            if (_applicationInfoService.IsBeta)
            {
                subject += " BETA";
            }
            subject += "-" + _applicationInfoService.GetApplicationVersion();

            try
            {
                await _emailService.Send("support@app.example", subject);
            }
            catch (LauncherServiceNotInstalledException)
            {
                await _messageBoxService.ShowAsync(Resources.NoEmailClientInstalled, Resources.SendEmailFailed);
            }
        }

        private RelayCommand _visitWebsiteCommand;

        public RelayCommand VisitWebsiteCommand
        {
            get
            {
                return _visitWebsiteCommand ?? (_visitWebsiteCommand = new RelayCommand(VisitWebsiteCommandExecute));
            }
        }

        private void VisitWebsiteCommandExecute()
        {
            _ = _launcherService.LaunchUriAsync(new Uri("http://www.app.example"));
        }

        private RelayCommand _visitUserVoiceCommand;

        public RelayCommand VisitUserVoiceCommand
        {
            get
            {
                return _visitUserVoiceCommand ?? (_visitUserVoiceCommand = new RelayCommand(VisitUserVoiceCommandExecute));
            }
        }

        private void VisitUserVoiceCommandExecute()
        {
            _ = _launcherService.LaunchUriAsync(new Uri("http://feedback.app.example/"));
        }
    }
}
