/*
 * Starts the Avalonia application: it loads the XAML, applies the interface language, and then
 * creates either the main window or a splash view, depending on which lifetime the platform
 * supplies. Services come from the IoC container throughout. Where the platform reports
 * activation, deactivation on mobile sends a sleep message and pauses auto sync. Activation
 * resumes sync and routes incoming URIs and files: a startup-password reset link, OAuth
 * browser-login callbacks chosen by the stored login cause, and CSV or backup files passed to the
 * matching import.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using CommunityToolkit.Mvvm.Messaging;
using DrateTo;
using DrateTo.ServiceInterfaces;
using DrateTo.TeacherStudio;
using DrateTo.TeacherStudio.Localization;
using DrateTo.TeacherStudio.ServiceInterfaces;
using DrateTo.TeacherStudio.Services;
using DrateTo.TeacherStudio.ViewModels;
using Avalonia.Platform.Storage;
using TeacherStudio.Views;

namespace TeacherStudio;

public class App : Application
{
    /// <summary>
    /// Static so the static activation handler can bring the desktop window to the front; it stays
    /// null on single-view platforms, and the null-conditional call there allows for that.
    /// </summary>
    private static MainWindow _mainWindow;
    
    public override void Initialize()
    {
        Name = "TeacherStudio";
        TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;
        AvaloniaXamlLoader.Load(this);
    }

    private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Drops the first registered binding data validator, so it does not run on any binding
        // created after this point.
        BindingPlugins.DataValidators.RemoveAt(0);
        
        // Runs before any view is built, so the views created next and the flyout strings stored
        // in resources use the chosen language.
        InitCulture();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            _mainWindow = new MainWindow();
            desktop.MainWindow = _mainWindow;
        }
        else if (ApplicationLifetime is ISingleViewApplicationLifetime singleViewPlatform)
        {
            singleViewPlatform.MainView = new SplashView();
        }

        // TryGetFeature returns null where the platform offers no activation events, so the
        // handlers are only attached where they can fire.
        var activatable = this.TryGetFeature<IActivatableLifetime>();
        if (activatable != null)
        {
            activatable.Activated += ActivatableApplicationLifetimeOnActivated;
            activatable.Deactivated += ActivatableApplicationLifetimeOnDeactivated;
        }

        base.OnFrameworkInitializationCompleted();
    }

    private void ActivatableApplicationLifetimeOnDeactivated(object sender, ActivatedEventArgs e)
    {
        // Only mobile reacts to losing focus; on desktop, sync keeps running while the app is in
        // the background.
        bool isMobile = IoC.GetService<IPlatformService>().IsMobile;

        if (isMobile)
        {
            // Recipients registered on the default weak messenger get the sleep message before
            // auto sync is paused.
            WeakReferenceMessenger.Default.Send(new SleepMessage());

            var autoSyncService = IoC.GetService<IAutoSyncService>();
            autoSyncService.Pause();
        }
    }

    private async Task StartAutoSync()
    {
        var syncState = IoC.GetService<ISyncState>();

        var autoSync = IoC.GetService<IAutoSyncService>();
        if (syncState.IsSignedIn && !syncState.IsSyncInProgress)
        {
            autoSync.ForceAutoSync();
        }
    }

    public static async void ActivatableApplicationLifetimeOnActivated(object sender, ActivatedEventArgs e)
    {
        _mainWindow?.Activate();

        bool isMobile = IoC.GetService<IPlatformService>().IsMobile;
        if (isMobile)
        {
            var autoSync = IoC.GetService<IAutoSyncService>();
            autoSync.Resume();
        }
        
        // OpenUri and File are checked separately, so a single event is handled by at most the
        // branch that matches its kind.
        if (e.Kind == ActivationKind.OpenUri)
        {
            var protocolArgs = e as ProtocolActivatedEventArgs;
            if (protocolArgs != null)
            {
                var url = protocolArgs.Uri.ToString();

                // Example: a URI starting with "teacherstudio" and containing
                // "resetstartuppassword" asks to reset; every other URI falls through to the OAuth
                // callback branch.
                if (url.StartsWith("teacherstudio") && url.Contains("resetstartuppassword"))
                {
                    // Any page can open the address, so the user confirms the reset.
                    if (await IoC.GetService<IMessageBoxService>().ShowAsync(DrateTo.TeacherStudio.Localization.Resources.ResetStartupPassword,
                            DrateTo.TeacherStudio.Localization.Resources.LoginPassword, MessagingButtons.YesNo) == MessagingResult.Yes)
                    {
                        var service = IoC.GetService<ITeacherStudioSettingsService>();
                        // Turning off startup protection and clearing the second login password
                        // together remove the password prompt at startup.
                        service.ProtectStartup = false;
                        service.LoginPassword2 = string.Empty;
                    }
                }
                else
                {
                    // Any other URI is treated as the redirect from a browser login, and the
                    // settings record which feature started that login.
                    var settings = IoC.GetService<ITeacherStudioSettingsService>();
                    if (settings != null)
                    {
                        var dispatcher = IoC.GetService<IDispatcherService>();
                        if (dispatcher != null)
                        {
                            // The continuation is queued through the dispatcher service rather
                            // than run inline within this handler.
                            dispatcher.BeginInvoke(async () =>
                            {
                                // The stored integer is cast to OAuthLoginCause; a value that
                                // matches no case leaves the callback unhandled.
                                switch ((OAuthLoginCause)settings.OAuthLoginCause)
                                {
                                    case OAuthLoginCause.Backup:
                                        var syncSettingsViewModel = IoC.GetService<SyncSettingsViewModel>();
                                        if (syncSettingsViewModel != null) await syncSettingsViewModel.ContinueBrowserLogin(protocolArgs.Uri);
                                        break;
                                    case OAuthLoginCause.NoteShare:
                                        var navigationService = IoC.GetService<INavigationService>();
                                        // The URI is forwarded only while the lesson view is the
                                        // current page; otherwise this callback is dropped.
                                        if (navigationService != null && navigationService.IsCurrentPage("Views.LessonView"))
                                        {
                                            // The one-second wait comes before the message that
                                            // hands the URI to whichever recipient is registered
                                            // for ContinueOneNoteLoginMessage.
                                            await Task.Delay(1000);
                                            WeakReferenceMessenger.Default.Send(new ContinueOneNoteLoginMessage(protocolArgs.Uri));
                                        }
                                        break;
                                    case OAuthLoginCause.Schedule:
                                        var scheduleViewModel = IoC.GetService<ScheduleViewModel>();
                                        if (scheduleViewModel != null) await scheduleViewModel.ContinueBrowserLogin(protocolArgs.Uri);
                                        break;
                                }
                            }, true);
                        }
                    }
                }
            }
        }
        
        if (e.Kind == ActivationKind.File)
        {
            var fileArgs = e as FileActivatedEventArgs;
            if (fileArgs != null)
            {
                // Only the first activated file is processed; any further files in the same
                // activation are ignored.
                var file = fileArgs.Files.First();
                // Items that are not files, such as folders, are skipped.
                if (file is IStorageFile storageFile)
                {
                    var wrapper = new AvaloniaStorageFileWrapper(storageFile);
                    // The choice is made by a case-sensitive name suffix: "class.csv" goes to the
                    // student import, "x.tssync" or "x.teacherstudio" goes to the backup restore,
                    // and "class.CSV" matches neither.
                    if (file.Name.EndsWith("csv"))
                    {
                        var vm = IoC.GetService<SettingsViewModel>();
                        await vm.ImportStudentsSettings.ImportFile(wrapper);
                    }
                    else if (file.Name.EndsWith("tssync") || file.Name.EndsWith("teacherstudio"))
                    {
                        var backupservice = IoC.GetService<IBackupService>();
                        await backupservice.LoadBackupFromFile(wrapper);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the language: the saved setting wins; otherwise the current UI culture's two-letter
    /// code is used. The localized clipboard labels are then copied into application resources.
    /// </summary>
    private void InitCulture()
    {
        try
        {
            var settings = IoC.GetService<ITeacherStudioSettingsService>();
            var cultureService = IoC.GetService<ICultureService>();
            if (!string.IsNullOrEmpty(settings.Language))
            {
                cultureService.SetLanguage(settings.Language);
            }
            else
            {
                var ci = System.Globalization.CultureInfo.CurrentUICulture;
                if (ci != null)
                {
                    cultureService.SetLanguage(ci.TwoLetterISOLanguageName);
                    // Only German and English are saved. A French system, for example, applies
                    // "fr" for this run but leaves the setting empty, so the culture is detected
                    // again at the next start.
                    if (ci.TwoLetterISOLanguageName == "de" || ci.TwoLetterISOLanguageName == "en")
                    {
                        settings.Language = ci.TwoLetterISOLanguageName;
                    }
                }
            }

            // Storing these under fixed resource keys makes the text flyout's copy, cut and paste
            // labels follow the language applied above.
            Resources["StringTextFlyoutCopyText"] = LocalizedStrings.LocalizedResourcesInstance.TextCopy;
            Resources["StringTextFlyoutCutText"] = LocalizedStrings.LocalizedResourcesInstance.TextCut;
            Resources["StringTextFlyoutPasteText"] = LocalizedStrings.LocalizedResourcesInstance.TextPaste;
        }
        catch (Exception exception)
        {
        }
    }
}
